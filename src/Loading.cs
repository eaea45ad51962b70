/*
 * Shows a loading screen scaled to the device. It picks a gameplay scene from the stage stored in
 * PermanentVariable and loads it asynchronously, animating dots meanwhile; Escape loads scene 0
 * instead.
 */
using UnityEngine;

[System.Serializable]
public class Loading : MonoBehaviour {
	
	public bool firstTime;
	
	public GUIText percentage;
	
	public Loading () {
	
		firstTime = true;
	}
	
	public void Start () {
	
		if ( firstTime ) {
										
			firstTime = false;
			
			updateUIPosition(0, 0, 800, 480, "Background");
			percentage = updateTextPosition(790, 4, "Loading" );
			
		  	var permanentObject = GameObject.Find("PermanentVariable");
		  	PermanentVariable permanentVariable = null;
	     	if ( permanentObject != null ) 
				permanentVariable = (PermanentVariable)permanentObject.GetComponent("PermanentVariable");
			
			// Stages are grouped in bands of 12: up to 12 loads scene 11, and stage 30 falls in
			// the third band and loads scene 13. Above 60, no scene is loaded.
			if ( permanentVariable.currentStage <= 12 )
				loadScreen(11);
			else if ( permanentVariable.currentStage <= 24 )
				loadScreen(12);
			else if ( permanentVariable.currentStage <= 36 )
				loadScreen(13);
			else if ( permanentVariable.currentStage <= 48 )
				loadScreen(14);
			else if ( permanentVariable.currentStage <= 60 )
				loadScreen(15);
			
		}
		
	}
	
	public virtual GUITexture updateUIPosition ( int x, int y, int w, int h, string str ) {
	
		// Scales 800x480 design coordinates, multiplying before the integer division. For example,
		// x 790 on a 1280-wide screen gives 790 * 1280 / 800 = 1264.
		int newX = x * Constants.screenWidth / 800;
		int newY = y * Constants.screenHeight / 480;
		int newW = w * Constants.screenWidth / 800;
		int newH = h * Constants.screenHeight / 480;
		
 		var texture = (GUITexture) GameObject.Find( str ).GetComponent( typeof( GUITexture ) );
		texture.pixelInset = new Rect( newX, newY, newW, newH );
		
		return texture;
	
	}
	
	public virtual GUIText updateTextPosition ( int x, int y, string str ) {
	
		int newX = x * Constants.screenWidth / 800;
		int newY = y * Constants.screenHeight / 480;
		
 		var text = (GUIText) GameObject.Find( str ).GetComponent( typeof( GUIText ) );
		text.pixelOffset = new Vector2( newX, newY );
		
		return text;
	
	}
	
	public virtual void loadScreen ( int screen ) {
	
		Application.LoadLevelAsync(screen);
	
	}
	
	public void Update () {
		
		if ( Input.GetKeyDown(KeyCode.Escape) )
			loadScreen(0);
		else if ( Time.realtimeSinceStartup % 1 <= 0.33f ) 
			percentage.text = ("loading.");
		else if ( Time.realtimeSinceStartup % 1 <= 0.66f  ) 
			percentage.text = ("loading..");
		else 
			percentage.text = ("loading...");
		
	}
	
	
	

}
