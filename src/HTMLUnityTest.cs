using UnityEngine;

using HTMLEngine;
using HTMLEngine.EZGUI;
 


/// <summary>
/// Component with no state and no per-frame work.
/// </summary>
public class HTMLUnityTest : MonoBehaviour {




	public HTMLUnityTest(){

	}


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
