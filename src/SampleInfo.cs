using UnityEngine;

/**************************************
	SampleInfo.cs

	Displays the instructions at the bottom of sample scenes. For more information
	about this particular example visit:

	http://itween.pixelplacement.com

**************************************/

public class SampleInfo : MonoBehaviour{

	//-------------------------------------------
	// 	GUI
	//-------------------------------------------
	
	void OnGUI () {
		GUILayout.Label("iTween can spin, shake, punch, move, handle audio, fade color and transparency \nand much more with each task needing only one line of code.");	
	
		// The label and link button share one row; BeginHorizontal and EndHorizontal must stay
		// paired.
		GUILayout.BeginHorizontal();
		GUILayout.Label("iTween works with C#, JavaScript and Boo. For full documentation and examples visit:");
		// Button returns true only in the frame it is clicked, so the page opens once per click.
		if(GUILayout.Button("http://itween.pixelplacement.com")){
			Application.OpenURL("http://itween.pixelplacement.com");
		}
		GUILayout.EndHorizontal();
	}
}
