using UnityEngine;

/// <summary>
/// Button handlers that open external pages in the browser or store.
/// </summary>
public class mymenu : MonoBehaviour {

	// Use this for initialization
	void Start () {		
	}
	
	// Update is called once per frame
	void Update () {	
		
	}
	public void fb(){
		Application.OpenURL("https://www.facebook.com/ExampleStudioGames/");
	}
	public void rate(){
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.examplestudio.voicerunner");
	}

	public void myads(){
		Application.OpenURL("https://play.google.com/store/apps/developer?id=Example+Studio");	
		
	}
}
