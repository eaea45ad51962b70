/*
 * Lays out the credits screen's GUI elements, animates them into place, and reloads scene 0 when
 * the close button is touched or Escape is pressed. Start places each element once, scaling
 * positions given for an 800x480 layout to the real screen size through updateUIPosition and
 * updateTextPosition. Update runs the two-stage slide each frame: the side panel rises into view
 * first, then the text eases down and the credit image appears when the text settles. Once
 * loadScreen starts the asynchronous load, Update ignores input and only animates a "loading"
 * label.
 */
using UnityEngine;

[System.Serializable]
public class CreditsMenu : MonoBehaviour {
	public bool firstTime = true;
	
	public GUITexture background;
	public GUITexture closeButton;
	public GUITexture creditsText;
	public GUITexture creditMenu2;
	public GUITexture credit;
	public GUIText closeText;
	
	public int creditsTextMaxHeight;
	public int speed2;
	
	public GUIText percentage;
	public bool loading;
	public AsyncOperation loadingOperation;
	
	public SoundPlayer soundPlayer;
	public PermanentVariable permanentVariable;
	
	public virtual void Start() {
		// Setup runs only while firstTime is true, so a second Start call leaves positions and the
		// sound player as they are.
		if(firstTime) {
			firstTime = false;
			
			//set position
			background = updateUIPosition(0,0,800,480,"Background");
			closeButton = updateUIPosition(653,0,147,74,"close_button");
			closeText = updateTextPosition(685,25,"close_text");
			// GUI coordinates count up from the bottom, so y = -480 puts the panel one full screen
			// height below view; updateAnimatedUI raises it to 0.
			creditMenu2 = updateUIPosition(648,-480,152,480,"credits2");
			creditsText = updateUIPosition(740,480,50,251,"credit_text");
			credit = updateUIPosition(0,0,600,480,"credit");
			credit.enabled = false;
			// The text's rest height is scaled like every other y value; on a 960-pixel-high
			// screen, 200*960/480 gives 400.
			creditsTextMaxHeight = 200*Constants.screenHeight/480;
			
			// The panel moves speed2 pixels per second, one screen height, so covering its
			// 480-unit offset takes about one second.
			speed2 = Constants.screenHeight;
			
			//loading bar
			percentage = updateTextPosition(790,4,"percentage");
			percentage.enabled = false;
			
			GameObject obj = GameObject.Find("PermanentVariable");
			if(obj != null)
				permanentVariable = (PermanentVariable)obj.GetComponent("PermanentVariable");
			
			soundPlayer = new SoundPlayer(audio);
			// Without a PermanentVariable object, sound is on.
			soundPlayer.setSound(permanentVariable == null || permanentVariable.soundOn);
			
			// The key loaded here is the one Update plays when the screen closes.
			soundPlayer.loadSound("RELOAD_SOUND","Sounds/Reload");
		}
	}
	
	public virtual void Update() {
		if(!loading) {
			updateAnimatedUI();
			
			bool close = Input.GetKeyDown(KeyCode.Escape);
			foreach(Touch touch in Input.touches) {
				// A touch counts only with fingerId 0, in its first frame, and inside the close
				// button's rectangle.
				if(touch.fingerId < 1 && touch.phase == TouchPhase.Began && closeButton.pixelInset.Contains(touch.position))
					close = true;
			}
			if(close) {
				soundPlayer.play("RELOAD_SOUND",false);
				loadScreen(0);
			}
		}
		else {
			// The fractional part of real time steps the label through one, two and three dots
			// once a second.
			if(Time.realtimeSinceStartup%1 <= 0.33f)
				percentage.text = "loading.";
			else if(Time.realtimeSinceStartup%1 <= 0.66f)
				percentage.text = "loading..";
			else
				percentage.text = "loading...";
		}
	}
	
	public virtual GUITexture updateUIPosition(int x, int y, int w, int h, string @object) {
		// Multiplying before dividing keeps integer precision; x = 653 on a 1280-wide screen gives
		// 653*1280/800 = 1044.
		int posX = x * Constants.screenWidth/800;
		int posY = y * Constants.screenHeight/480;
		int spriteW = w * Constants.screenWidth/800;
		int spriteH = h * Constants.screenHeight/480;
		
		// The named object must exist in the scene and carry a GUITexture, or this line or the
		// next throws.
		GUITexture obj = GameObject.Find(@object).GetComponent(typeof(GUITexture)) as GUITexture;
		
		obj.pixelInset = new Rect(posX,posY,spriteW,spriteH);
		return obj;
	}
	
	public virtual GUIText updateTextPosition(int x, int y, string @object) {
		int posX = x * Constants.screenWidth/800;
		int posY = y * Constants.screenHeight/480;
		
		GUIText obj = GameObject.Find(@object).GetComponent(typeof(GUIText)) as GUIText;
		obj.pixelOffset = new Vector2(posX,posY);
		return obj;
	}
	
	public virtual void updateAnimatedUI() {
		int newPos;
		// Stage one: while the panel is below rest, it rises by speed2*deltaTime each frame,
		// clamped at 0, and the text waits.
		if(creditMenu2.pixelInset.top < 0) {
			newPos = (int)creditMenu2.pixelInset.top;
			newPos = (int)(newPos+(speed2*Time.deltaTime));
			if(newPos > 0)
				newPos = 0;
			creditMenu2.pixelInset = new Rect(creditMenu2.pixelInset.left,newPos,creditMenu2.pixelInset.width,creditMenu2.pixelInset.height);
		}
		else if(creditsText.pixelInset.top > creditsTextMaxHeight) {
			newPos = (int)creditsText.pixelInset.top;
			
			// Stage two: the text moves an eighth of its remaining distance each frame, at least 1
			// pixel; from 480 to a rest of 200 the first step is 35.
			int amount = (int)((creditsText.pixelInset.top-creditsTextMaxHeight)/8);
			if(amount < 1) amount = 1;
			
			newPos = newPos - amount;
			// Reaching rest snaps the text there and shows the credit image; after that neither
			// branch runs again.
			if(newPos <= creditsTextMaxHeight) {
				newPos = creditsTextMaxHeight;
				credit.enabled = true;
			}
			creditsText.pixelInset = new Rect(creditsText.pixelInset.left,newPos,creditsText.pixelInset.width,creditsText.pixelInset.height);
		}
	}
	
	public virtual void loadScreen(int screen) {
		// Setting loading first makes later Update calls skip input and animation and only update
		// the label.
		loading = true;
		percentage.enabled = true;
		Vector3 backgroundPosition = background.transform.position;
		backgroundPosition.z = 2;
		background.transform.position = backgroundPosition;
		loadingOperation = Application.LoadLevelAsync(screen);
	}
}
