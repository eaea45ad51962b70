/*
 * Shows the lose screen. Start lays out GUI elements from 800x480 design positions, fills level,
 * experience, AP and cash from the saved player file, and prepares a reload sound. Update waits
 * for a touch on one of two buttons, then starts an asynchronous scene load and switches to an
 * animated loading text. firstTime limits Start's setup to one run per instance.
 */
using UnityEngine;
using System;
using System.IO;

[System.Serializable]
public class LoseMenu : MonoBehaviour {
	
	public bool firstTime;
	
	public GUIText title;
	public GUITexture background;
	public GUITexture[] button;
	public GUIText[] info_value;
	public GUIText percentage;
	
	public bool loading;
	public float pressTimer;
	public AsyncOperation loadingOperation;
	
	public SoundPlayer soundPlayer;
	
	public PermanentVariable permanentVariable;
	
	public LoseMenu () {
		firstTime = true;
	}
	
	public void Start () {
	
		if ( firstTime ) {
			
			firstTime = false; 
			
			background = updateUIPosition(0, 0, 800, 480, "Background");
			
			updateUIPosition(107, 151, 586, 179, "Lose");
			title = updateTextPosition(135, 283, "stage_text" );
			
			// Six label spots are placed, for info_text1 to info_text6, while only four value
			// texts are filled.
			int[][] pos = new int[][] { new int[] {135, 262}, new int[] {250, 262}, new int[] {200, 241}, new int[] {400, 241}, new int[] {200, 190}, new int[] {500, 190},  };
			for ( int i = 0 ; i < pos.Length ; i++ )
				updateTextPosition ( pos[i][0], pos[i][1], "info_text" + (i+1) );
			
			// Value spots: level, experience, AP and cash, in that order.
			int[][] infoValuePos = new int[][] { new int[] {180, 262}, new int[] {280, 262}, new int[] {300, 241}, new int[] {475, 241},  };
			info_value = new GUIText[infoValuePos.Length];
			for ( int i = 0 ; i < infoValuePos.Length ; i++ )
				info_value[i] = updateTextPosition ( infoValuePos[i][0], infoValuePos[i][1], "info_value" + (i+1) );
			
			// The two buttons sit side by side, 340 design units apart.
			button = new GUITexture[2];
			for ( int i = 0 ; i < 2 ; i++ ) 
				button[i] = updateUIPosition ( 135 + 340 * i, 180, 188, 36, "longbutton" + (i+1) );
			
			percentage = updateTextPosition(790, 4, "percentage" );
			percentage.enabled = false;
			
			loadPlayerDetails();
			
			var permanentObject = GameObject.Find("PermanentVariable");
			if ( permanentObject != null )
				permanentVariable = (PermanentVariable)permanentObject.GetComponent("PermanentVariable");
			
			// Plays through this object's audio source.
			soundPlayer = new SoundPlayer(audio);
			// Without the PermanentVariable object, sound is on.
			soundPlayer.setSound(permanentVariable == null || permanentVariable.soundOn);
			
	    	soundPlayer.loadSound("RELOAD_SOUND", "Sounds/Reload");
			
			pressTimer = Time.realtimeSinceStartup;
			
		}
		
	}
	
	public virtual GUITexture updateUIPosition ( int x, int y, int w, int h, string str ) {
	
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
	
	/// <summary>
	/// Derives the level from total experience, starting at 50 per level and needing 17% more each
	/// time, truncated. For exp 120: level 2 leaves 70 with 58 needed, level 3 leaves 12 with 67
	/// needed, so it shows 3 and "12/67".
	/// </summary>
	public virtual void getLvl ( int exp ) {
		
		int lvl = 1;
		var remainingExp = exp;
		int expNeeded = 50;
		
		while ( remainingExp >= expNeeded ) {
			lvl = lvl + 1;
			
			// The level is capped at 50, and remaining is set equal to needed so the display reads
			// as full.
			if ( lvl == 50 ) {
				remainingExp = expNeeded;
				break;
			}
			
			remainingExp -= expNeeded;
			expNeeded = (int)( 1.17f * expNeeded );
		}
		
		info_value[0].text = string.Empty + lvl;
		info_value[1].text = remainingExp + "/" + expNeeded;
		
	}
	
	public virtual void loadPlayerDetails ( ) {
		
		var file = File.OpenText(Application.persistentDataPath + "/player1.txt");
        var read = file.ReadToEnd();
		file.Close();
		
		var arr = read.Split('\n');
		
		String exp = arr[1];
		
		
		int expInt = int.Parse(exp);
		getLvl(expInt);
		
		String ap = arr[2];
		info_value[2].text = ap;
		
		String cash = arr[3];
		info_value[3].text = cash;
		
	}
	
	public virtual void loadScreen ( int screen ) {
		
		loading = true;
		percentage.enabled = true;
		
	    // Moves the background to z 2, changing its draw order among the GUI elements.
	    var background_tmp = background.transform.position;
		background_tmp.z = 2;
		background.transform.position = background_tmp;

		
		// loading stays true from here on, so Update stops reading touches.
		loadingOperation = Application.LoadLevelAsync(screen);
	
	}
	
	public void Update () {
		
		if ( !loading ) {
			
			// Touches are ignored for 2 seconds after setup, as on the win screen.
			if ( Time.realtimeSinceStartup - pressTimer > 2 ) {
				
				foreach ( Touch t in Input.touches ) {
					
					// Only the touch with fingerId 0 starting counts: the first button retries
					// the same stage, the second goes back to the stage menu.
					if ( t.fingerId < 1 && t.phase == TouchPhase.Began ) {
						// pixelInset is already in scaled screen pixels, so it can be tested
						// directly against the touch position.
						if ( button[0].pixelInset.Contains( t.position ) ) {
							loadScreen(2);
							soundPlayer.play("RELOAD_SOUND", false);
						}
						else if ( button[1].pixelInset.Contains( t.position ) ) {
							loadScreen(1);
							soundPlayer.play("RELOAD_SOUND", false);
						}
					}
				}
			}
		}
		else {
			
			if ( Time.realtimeSinceStartup % 1 <= 0.33f )
				percentage.text = ("loading.");
			else if ( Time.realtimeSinceStartup % 1 <= 0.66f )
				percentage.text = ("loading..");
			else
				percentage.text = ("loading...");
		}
		
	}
	
	

}
