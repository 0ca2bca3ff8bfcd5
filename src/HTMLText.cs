/*
 * Builds GUI elements from a TextAsset of HTML, wrapped to a scroll list's width, and opens a
 * link's URL when it is tapped. Start builds the elements once through HtEngine's registered
 * device and compiler. Update then maps mouse presses into the HTML's coordinate space and asks
 * the compiler for the link at that point. A URL opens only if both press and release hit a link
 * less than 5 units apart, so a drag that scrolls the list opens nothing.
 */
using UnityEngine;
using Boomlagoon.JSON;
using HTMLEngine;
using HTMLEngine.EZGUI;

public class HTMLText : MonoBehaviour
{
	public TextAsset htmlText;
	public UIScrollList scrollList;
	
	private HtmlDevice htmlDevice;
	private HtCompiler compiler;
	
	private bool linkClickStarted = false;
	private Vector3 linkClickStartPosition = Vector3.zero;

	public void CreateGUIElements()
	{
		htmlDevice = GetComponent<HtmlDevice>();
		
		// Logger for debug
		HtEngine.RegisterLogger( new HtmlLogger());
		
		// Register the Device
	 	HtEngine.RegisterDevice(htmlDevice);    		
		compiler = HtEngine.GetCompiler();
				
		// Text wraps 20 units narrower than the list's visible width.
		int localMaxX = (int)scrollList.viewableArea.x - 20;
		Vector3 pos = transform.parent.position;
		// Parent sits at the origin, keeping its z, while drawing; its old x and y are added back
		// afterwards.
		transform.parent.position = new Vector3(0, 0, pos.z);
		compiler.Compile(htmlText.text, localMaxX);		
		compiler.Draw(Time.deltaTime);
		transform.parent.position += new Vector3(pos.x, pos.y, 0);
	}
	
	void Start ()
	{
		linkClickStarted = false;
		CreateGUIElements();
	}
	
	void Update ()
	{
		if(Input.GetMouseButtonDown(0))
		{
			Vector3 mousePos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
			
			// Presses above or below the list's visible strip are ignored.
			if (mousePos.y >= scrollList.transform.position.y - scrollList.viewableArea.y/2) {
			if (mousePos.y <= scrollList.transform.position.y + scrollList.viewableArea.y/2) {
				Transform parent = transform.parent;
				// Negating y and adding the parent's offset turns world coordinates into the
				// compiler's link space.
				mousePos.y *= -1;
				mousePos += new Vector3(-parent.position.x, parent.position.y, 0);
				
				string url = compiler.GetLink((int)mousePos.x, (int)mousePos.y);
				
				linkClickStartPosition = mousePos;
				
				if(url!=null) {
					// Needed for the release check below; presses off a link leave it false.
					linkClickStarted = true;
				}
			}}
		}
		
		if(Input.GetMouseButtonUp(0)) 
		{
			if(linkClickStarted)
			{
				Vector3 mousePos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
				
				Transform parent = transform.parent;
				mousePos.y *= -1;
				mousePos += new Vector3(-parent.position.x, parent.position.y, 0);
			
				if(compiler!=null)
				{
					if ((linkClickStartPosition - mousePos).magnitude < 5)
					{
						string url = compiler.GetLink((int)mousePos.x, (int)mousePos.y);
						if(url!=null)
						{
							Razor.Instance.OnAdClickEvent();
							GoogleAnalytics.Instance.LogOpenURL(url);
							Application.OpenURL(url);
						}
					}
				}
			}
			
			// Cleared on every release, whether or not a link opened.
			linkClickStarted = false;
		}
	}
	
	public void OnDestroy()
	{
	}
}
