/*
 * Test component that, on Start, gets an HtEngine compiler and takes the HtmlDevice on its own
 * GameObject. It registers that device and a new HtmlLogger with HtEngine, then compiles htmlText
 * at width 50 and draws it once with the frame's deltaTime. The print calls only trace progress
 * through these steps.
 */
using UnityEngine;

using HTMLEngine;




public class HTMLEngineTest : MonoBehaviour {

	// Public
	public TextAsset htmlText;

	private HTMLEngine.EZGUI.HtmlDevice htmlDevice;

	private HTMLEngine.HtCompiler compiler;

	// Private
	private bool linkClickStarted;



	public void CreateGUIElements(){

		print("color, unity");
		print("boomlagoon ");
		print("test htColor ");
		print("test compiler=null ");

		compiler = null;

		print("test qqqq ");

		compiler = HTMLEngine.HtEngine.GetCompiler();

		print("test pppp ");

		print("test PRZED ");

		htmlDevice = gameObject.GetComponent<HTMLEngine.EZGUI.HtmlDevice>();

		print("test PO ");


		HTMLEngine.HtEngine.RegisterDevice( htmlDevice );
		HTMLEngine.HtEngine.RegisterLogger(new HTMLEngine.EZGUI.HtmlLogger() );
		


		int width = 50;

		// Compile and Draw run once, from Start; Update does not draw again.
		compiler.Compile( htmlText.text, width );

		compiler.Draw( Time.deltaTime );

	}





	// HTML Events

	// Use this for initialization
	void Start () {

		CreateGUIElements();

	}

	// Update is called once per frame
	void Update () {
		
	}



	public void OnDestroy(){
	}



	
}
