/*
 * Runs a title screen. On the first Start it scales every GUI element from an 800x480 layout to
 * the current screen, sets up sound, and creates or merges the saved player and weapon files.
 * Update then jitters the title every frame and steps through the menu states kept in menuIndex.
 * In state 0 the tap prompt slides in, and the first tap moves to state 1, where five buttons and
 * their labels slide left. In state 2 a tap on an enabled button plays a sound and starts loading
 * a scene, after which Update only animates the loading text.
 */
using UnityEngine;
using System.IO;

[System.Serializable]
public class MainMenu : MonoBehaviour {
	
	/// <summary>
	/// Start clears this before doing its setup, so the setup runs at most once per component even
	/// if Start is called again.
	/// </summary>
	public bool firstTime = true;
	
	public GUITexture title;
	public GUITexture menu;
	public GUITexture menu2;
	public GUIText pressStart;
	public int randomRange;
	public Rect originalTitlePos;
	
	public int menuIndex;
	public GUITexture[] button;
	public Rect[] buttonOriginalPos;
	public int moveX;
	public int moveY;
	public int speed;
	public bool[] menuSelection;
	public GUIText[] menuText;
	public Vector2[] menuTextOriginalPos;
	public GUITexture background;
	
	//change screen
	public bool loading;
	public AsyncOperation loadingOperation;
	public GUIText percentage;
	
	//sound
	public SoundPlayer soundPlayer;
	public float bgMusicStopTime;
	
	public int menuHeight;
	
	public PermanentVariable permanentVariable;
	
	public virtual void Start ()
	{
		if(firstTime)
		{
			firstTime = false;
		
			//set GUI Texture & Text according to different resolution
			background = updateUIPosition(0, 0, 800, 480, "Background");
			
			title = updateUIPosition(0, 240, 800, 227, "Title");
			originalTitlePos = title.pixelInset;
			menu = updateUIPosition(198, 95, 602, 53, "Menu1");
			menu2 = updateUIPosition(0, 80, 757, 84, "Menu2");
			menu2.enabled = false;
			updateUIPosition(0, 0, 313, 28, "CompanyMenu");
			
			button = new GUITexture[5];
			buttonOriginalPos = new Rect[5];
			menuText = new GUIText[5];
			menuTextOriginalPos = new Vector2[5];
			
			int buttonPosX;
			
			for(int i=0; i<5; i++)
			{
				// Buttons are spaced 140 apart, with an extra 30 before button 3 and another
				// before button 5. With i from 0 to 4 this gives 802, 942, 1112, 1252 and 1422,
				// all beyond the 800-wide layout.
				buttonPosX = 802 + (i*140);
				if(i>=2)
					buttonPosX = buttonPosX + 30;
				if(i>=4)
					buttonPosX = buttonPosX + 30;
				button[i] = updateUIPosition(buttonPosX, 94, 167, 59, "Button" + (i+1));			
				buttonOriginalPos[i] = button[i].pixelInset;
				menuText[i] = updateTextPosition(buttonPosX+25, 110, "menu_text" + (i+1));
				menuTextOriginalPos[i] = menuText[i].pixelOffset;
			}
			updateTextPosition(0, 4, "company_text");
			pressStart = updateTextPosition(800, 108, "touch_text");
			
			// The jitter scales with width: 5 pixels at 800 wide, 8 at 1280 (5*1280/800).
			randomRange = 5 * Constants.screenWidth / 800;
			
			// Only the first four buttons react to taps. After the 600-unit slide the fifth rests
			// at 822, which is still off the layout's right edge.
			menuSelection = new bool[5];
			menuSelection[0] = true;
			menuSelection[1] = true;
			menuSelection[2] = true;
			menuSelection[3] = true;
			menuSelection[4] = false;
			
			menuIndex = 0;
			// At 800 wide this is 2400 pixels per second, so the 600-unit slide takes about 0.25
			// s, or about 40 pixels per frame at 60 fps.
			speed = 2400 * Constants.screenWidth / 800;
			menuHeight = 20 * Constants.screenWidth / 800;
			moveX = 0;
			moveY = 0;
		
			loading = false;
			percentage = updateTextPosition(790, 4, "percentage");
			percentage.enabled = false;
			
			soundPlayer = new SoundPlayer(audio);
			GameObject persistent = GameObject.Find("PermanentVariable");
			// When no object named PermanentVariable is found, sound defaults to on.
			if(persistent != null)
			{
				permanentVariable = (PermanentVariable)persistent.GetComponent("PermanentVariable");
				soundPlayer.setSound(permanentVariable.soundOn);
			}
			else
				soundPlayer.setSound(true);
			soundPlayer.loadSound("RELOAD_SOUND", "Sounds/Reload");
			
			loadData();
		}
	}
	
	public virtual void loadData()
	{
		// A missing player file is seeded from the bundled default. Because each split piece goes
		// through WriteLine, a default ending in a newline gains one extra blank line.
		if(!File.Exists(Application.persistentDataPath+"/player1.txt"))
		{
			TextAsset txt = (TextAsset) Resources.Load("Player/playerDefault", typeof(TextAsset));
			StringReader reader = new StringReader(txt.text);
			string str = reader.ReadToEnd();
			reader.Close();
			
			string[] lines = str.Split(new char[] {'\n'});
			StreamWriter sw = new StreamWriter(Application.persistentDataPath+"/player1.txt");
			for(int i=0; i<lines.Length; i++)
			{
				sw.WriteLine(lines[i]);
			}
			sw.Close();
		}
		if(!File.Exists(Application.persistentDataPath+"/weapon.txt"))
		{
			TextAsset txt = (TextAsset) Resources.Load("Shop/weaponDefault", typeof(TextAsset));
			StringReader reader = new StringReader(txt.text);
			string str = reader.ReadToEnd();
			reader.Close();
			
			string[] lines = str.Split(new char[] {'\n'});
			StreamWriter sw = new StreamWriter(Application.persistentDataPath+"/weapon.txt");
			for(int i=0; i<lines.Length; i++)
			{
				sw.WriteLine(lines[i]);
			}
			sw.Close();
		}
		else
		{
			// An existing weapon file is rebuilt from the current default on every start, so only
			// the kept fields survive from the saved copy.
			TextAsset txt = (TextAsset) Resources.Load("Shop/weaponDefault", typeof(TextAsset));
			StringReader reader = new StringReader(txt.text);
			string str = reader.ReadToEnd();
			reader.Close();
			string[] lines = str.Split(new char[] {'\n'});
			
			StreamReader streamReader = File.OpenText(Application.persistentDataPath+"/weapon.txt");
			string readData = streamReader.ReadToEnd();
			streamReader.Close();
			
			string[] readLines = readData.Split(new char[] {'\n'});
			
			string[] first = null;
			string[] next = null;
			
			for(int i=0; i<readLines.Length; i++)
			{
				if(!readLines[i].Trim().Equals(string.Empty))
				{
					// Lines are matched by index, so the bundled default needs at least as many
					// lines as the saved file, and each matched line needs at least 22
					// comma-separated fields.
					first = lines[i].Split(new char[] {','});
					next = readLines[i].Split(new char[] {','});
					
					// Field 1 (status) and field 21 (weaponLvl) are kept from the saved file; every
					// other field comes from the bundled default. Blank saved lines leave the default
					// line as it is.
					first[1] = next[1];
					first[21] = next[21];
					lines[i] = string.Empty;
					
					// Each field is written with a trailing comma: a,b,c becomes "a,b,c,". The
					// fields come from the default line, so the extra comma does not build up
					// across runs.
					for(int j=0; j<first.Length; j++)
					{
						lines[i] = lines[i] + first[j] + ",";
					}
				}
			}
			
			// Default lines beyond the saved file's length, or matching blank saved lines, are
			// written unchanged, so weapons added to the default appear in the saved file.
			StreamWriter sw = new StreamWriter(Application.persistentDataPath+"/weapon.txt");
			for(int i=0; i<lines.Length; i++)
			{
				sw.WriteLine(lines[i]);
			}
			sw.Close();
		}
	}
	
	public virtual GUITexture updateUIPosition(int x, int y, int w, int h, string gameObject)
	{
		// Integer scaling truncates. For example, x=198 on a 1280-wide screen gives 198*1280/800 =
		// 316.
		int xPos = x * Constants.screenWidth / 800;
		int yPos = y * Constants.screenHeight / 480;
		int width = w * Constants.screenWidth / 800;
		int height = h * Constants.screenHeight / 480;
		
		
		// The named object must exist and carry the component, because the result is used without
		// a null check.
		GUITexture texture = (GUITexture) (GameObject.Find(gameObject).GetComponent(typeof(GUITexture)));
		texture.pixelInset = new Rect(xPos, yPos, width, height);
		return texture;
	}
	
	public virtual GUIText updateTextPosition(int x, int y, string gameObject)
	{
		int xPos = x * Constants.screenWidth / 800;
		int yPos = y * Constants.screenHeight / 480;
		GUIText text = (GUIText) (GameObject.Find(gameObject).GetComponent(typeof(GUIText)));
		text.pixelOffset = new Vector2(xPos, yPos);
		return text;
	}
	
	public virtual void updateTitle()
	{
		// The int overload of Random.Range excludes its upper bound. The offset is therefore
		// between -2r and -r-1 on both axes, which is -10 to -6 at r=5, and it is redrawn every
		// frame.
		title.pixelInset = new Rect(originalTitlePos.left-randomRange*2+Random.Range(0, randomRange), originalTitlePos.top-randomRange*2+Random.Range(0, randomRange),
			title.pixelInset.width, title.pixelInset.height);
	}
	
	public virtual void playSound()
	{
		soundPlayer.play("RELOAD_SOUND", false);
	}
	
	public virtual void loadScreen(int screen)
	{
		// Setting loading stops all menu movement and touch handling in Update. The background's z
		// becomes 2, which changes its draw order among the GUI elements.
		loading = true;
		percentage.enabled = true;
		Vector3 pos = background.transform.position;
		pos.z = 2;
		background.transform.position = pos;
		// The scene is loaded by build index, not by name.
		loadingOperation = Application.LoadLevelAsync(screen);
	}
	
	public virtual void Update ()
	{
		if(!loading)
		{
			updateTitle();
			
			// pressStart and the buttons travel 600 layout units to the left, from past the right
			// edge onto the bar of Menu1: button 1 comes to rest at 202.
			int maxMove = 600 * Constants.screenWidth / 800;
			
			foreach(Touch t in Input.touches)
			{
				// Only the first finger (id 0) counts, and only at the moment it touches down.
				if(t.fingerId < 1 && t.phase == TouchPhase.Began)
				{
					if(menuIndex == 0)
					{
						// The first tap hides pressStart and starts the buttons sliding in.
						pressStart.enabled = false;
						// Resetting moveX makes the buttons start from their original off-screen
						// positions, even if the prompt was still sliding in.
						moveX = 0;
						menuIndex = 1;
					}
					else if(menuIndex == 2)
					{
						for(int i=0; i<5; i++)
						{
							if(menuSelection[i] && button[i].pixelInset.Contains(t.position))
							{
								playSound();
								// Buttons 1 to 4 load scenes 1, 6, 5 and 8 respectively.
								if(i == 0)
									loadScreen(1);
								else if(i == 1)
									loadScreen(6);
								else if(i == 2)
									loadScreen(5);
								else if(i == 3)
									loadScreen(8);
								// Neighbouring buttons overlap by a few pixels: the first hit wins.
								break;
							}
						}
					}
				}
			}
			
			if(menuIndex == 0)
			{
				// pressStart comes in from the right edge.
				if(moveX < maxMove)
				{
					moveX = moveX + (int)(speed * Time.deltaTime);
					if(moveX > maxMove)
						moveX = maxMove;
					// The prompt stops at screenWidth - maxMove, which is x=200 on an 800-wide
					// screen.
					pressStart.pixelOffset = new Vector2(Constants.screenWidth - moveX, pressStart.pixelOffset.y);
				}
			}
			else if(menuIndex == 1)
			{
				// While menuIndex is 1, taps are ignored until the slide completes and the state
				// moves to 2.
				moveX = moveX + (int)(speed * Time.deltaTime);
				if(moveX >= maxMove)
				{
					moveX = maxMove;
					menuIndex = 2;
				}
				for(int i=0; i<5; i++)
				{
					button[i].pixelInset = new Rect(buttonOriginalPos[i].left-moveX, buttonOriginalPos[i].top, buttonOriginalPos[i].width, buttonOriginalPos[i].height);
					menuText[i].pixelOffset = new Vector2(menuTextOriginalPos[i].x-moveX, menuTextOriginalPos[i].y);
				}
			}
		}
		else
		{
			// The dots follow the fractional second: at 12.5 s the remainder is 0.5, which shows
			// "loading..".
			if(Time.realtimeSinceStartup%1 <= 0.33f)
				percentage.text = "loading.";
			else if(Time.realtimeSinceStartup%1 <= 0.66f)
				percentage.text = "loading..";
			else
				percentage.text = "loading...";
		}
	}
}
