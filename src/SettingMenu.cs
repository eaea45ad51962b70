using UnityEngine;
using System.IO;

[System.Serializable]
public partial class SettingMenu : MonoBehaviour  {

	public bool firstTime = true;
	public GUITexture background;
	public GUITexture setting;
	public GUITexture closeButton;
	public GUIText closeText;
	public GUIText settingText;
	public GUIText[] infoText;
	public GUITexture[] button;
	public GUIText[] buttonText;
	public bool musicOn;
	public bool soundOn;
	public bool loading;
	public bool savingLock;
	public bool resetEnabled;
	public GUIText percentage;

	public SoundPlayer soundPlayer;
	public AsyncOperation loadingOperation; //to use in coroutine
	public PermanentVariable permanentVariable;



	public virtual void Start ()
	{
		// Guards the setup so a second Start call does not rescale or look up objects again.
		if(firstTime)
		{
			firstTime = false;

			//set position for the user interface according to Constants
			background = updateUIPosition(0,0,800,480,"Background");
			setting = updateUIPosition(107,37,586,407,"setting1");
			closeButton =  updateUIPosition(545,360,147,74,"close_button");
			closeText = updateTextPosition(580,385,"close_text");
			settingText = updateTextPosition(135,395,"setting_text");
			getAlignmentData();

			//create a text for loading percentage
			percentage= updateTextPosition(790,4,"percentage");
			percentage.enabled=false;

			//find permanent variable
			GameObject permanentObject = GameObject.Find("PermanentVariable");
			if(permanentObject!= null)
			{
				//update the state of sound and music option
				 permanentVariable = (PermanentVariable)permanentObject.GetComponent("PermanentVariable");

				onOffMusic(permanentVariable.musicOn);
				onOffSound(permanentVariable.soundOn);
	
			}

			//load sounds
			soundPlayer = new SoundPlayer(audio);
			// permanentVariable is only assigned when the object was found; without it, sound is on.
			soundPlayer.setSound(permanentVariable == null || permanentVariable.soundOn);
			soundPlayer.loadSound("RELOAD_SOUND","Sounds/Reload");

			resetEnabled = true;

		}

	}

	public virtual void Update()
	{
		if(!loading)
		{
			bool close = Input.GetKeyDown(KeyCode.Escape);
			foreach(Touch touch in Input.touches)
			{
				// Only the touch with fingerId 0 starting counts.
				if(touch.fingerId < 1 && touch.phase == TouchPhase.Began)
				{
					if(button[0].pixelInset.Contains(touch.position))
						onOffMusic(true);
					else if(button[1].pixelInset.Contains(touch.position))
						onOffMusic(false);
					else if(button[2].pixelInset.Contains(touch.position))
						onOffSound(true);
					else if(button[3].pixelInset.Contains(touch.position))
						onOffSound(false);
					else if(resetEnabled && button[4].pixelInset.Contains(touch.position))
						showResetConfirmation(true);
					// Buttons 6 and 7 answer the confirmation, so they count only while it shows.
					else if(button[5].enabled && button[5].pixelInset.Contains(touch.position))
					{
						if(!savingLock)
						{
							savingLock = true;
							resetPlayerData();
							permanentVariable.resetWeaponData();
							savingLock = false;
							showResetConfirmation(false);
						}
					}
					else if(button[6].enabled && button[6].pixelInset.Contains(touch.position))
						showResetConfirmation(false);
					else if(closeButton.pixelInset.Contains(touch.position))
						close = true;
				}
			}
			if(close)
			{
				soundPlayer.play("RELOAD_SOUND",false);
				loadScreen(0);
			}
		}
		else
		{
			if (Time.realtimeSinceStartup%1 <=0.33f)
				percentage.text="loading.";
			else if (Time.realtimeSinceStartup%1 <=0.66f)
				percentage.text="loading..";
			else
				percentage.text="loading...";
		}
	}

	//show or hide the yes / no buttons that confirm a reset
	public virtual void showResetConfirmation(bool show)
	{
		button[5].enabled = show;
		button[6].enabled = show;
		buttonText[5].enabled = show;
		buttonText[6].enabled = show;
		// The reset button asks again only once the question is answered.
		resetEnabled = !show;
	}

	//the chosen one of the two music buttons is shown, the other hidden
	public virtual void onOffMusic(bool onOff)
	{
		musicOn = onOff;
		permanentVariable.musicOn = onOff;
		button[0].enabled = onOff;
		button[1].enabled = !onOff;
	}

	//the chosen one of the two sound buttons is shown, the other hidden
	public virtual void onOffSound(bool onOff)
	{
		soundOn = onOff;
		permanentVariable.soundOn = onOff;
		// Start calls this before it makes the sound player, and then sets it from soundOn.
		if(soundPlayer != null)
			soundPlayer.setSound(onOff);
		button[2].enabled = onOff;
		button[3].enabled = !onOff;
	}

	public virtual void getAlignmentData()
	{
				int[][] info_position = new [] {new[] {135,315}, new[] {135,248},new[] {135,145},new[] {135,65},new[] {135,50}};
				int[][] button_position = new [] {new[] {355,313}, new[] {515,313},
					 new[] {355,245} , new[] {515,245},new[] {370,143},new[] {340,96},new[] {500,96}};
				int [][] ui_position = new [] {new[] {300,302,139,36},new[] {460,302,139,36}, new[] {300,234,139,36},new[] {460,234,139,36}
					,new[] {300,132,188,36},new[] {300,85,139,36},new[] {460,85,139,36}};

				//info text
				infoText = new GUIText[info_position.Length];
				// Array sizes follow the position tables, so a new element only needs a new entry
				// in its table and a matching scene object.
				buttonText = new GUIText[button_position.Length];
				button = new GUITexture[ui_position.Length];
				//info
				for(int i = 0 ;i < infoText.Length;i++)
					infoText[i] = updateTextPosition(info_position[i][0],info_position[i][1], "info_text" + (i+1));
				for(int i = 0 ;i < buttonText.Length;i++)
					buttonText[i] = updateTextPosition(button_position[i][0],button_position[i][1], "button_text" + (i+1));

				// Indexes 5 and 6 are the last two of the seven button positions; their texts
				// start hidden, as do buttons 5 and 6 below.
				buttonText[5].enabled = false;
				buttonText[6].enabled = false;


				for(int i = 0 ;i < button.Length;i++)
					button[i] = updateUIPosition(ui_position[i][0],ui_position[i][1],ui_position[i][2],ui_position[i][3] ,"button" + (i+1));

				button[5].enabled = false;
				button[6].enabled = false;
	}

	public virtual GUITexture updateUIPosition(int x,int y,int w,int h,string Object)
	{
		// Maps from an 800x480 reference layout to the real screen. Multiply before dividing so
		// integer division keeps precision, e.g. x=545 on a 1280-wide screen gives 545*1280/800 =
		// 872.
		int newX = x*Constants.screenWidth/800;
		int newY = y*Constants.screenHeight/480;
		int newW = w*Constants.screenWidth/800;
		int newH = h*Constants.screenHeight/480;

		GUITexture texture;
		// The named object must exist in the scene and carry a GUITexture, otherwise this line
		// throws.
		texture = (GUITexture)GameObject.Find(Object).GetComponent(typeof(GUITexture));
		texture.pixelInset = new Rect(newX,newY,newW,newH);
		return texture;
	}

	//function to set the position of user inteface according to Constants
	public virtual GUIText updateTextPosition(int x,int y,string Object)
	{
		// Same 800x480 scaling as updateUIPosition; only the offset is scaled because text has no
		// inset size.
		int newX = x*Constants.screenWidth/800;
		int newY = y*Constants.screenHeight/480;
		GUIText text;
		text = (GUIText)GameObject.Find(Object).GetComponent(typeof(GUIText));

		text.pixelOffset = new Vector2(newX,newY);

		return text;
	}
	public virtual void loadScreen(int screen)
	{

		loading = true;
		//display loading percentage
		percentage.enabled = true;
		//load the new screen in the background and move the background into a foreground
		Vector3 position ;
		position  = background.transform.position;
		// Moves the background to z = 2, setting its draw order while the next screen loads.
		position.z   = 2;
		background.transform.position = position;
		// Start an asynchronous load of the screen.
		loadingOperation = Application.LoadLevelAsync(screen);


	}

	//reset player to default setting and data
	public virtual void resetPlayerData()
	{

		TextAsset playerDefaultData;
		string data;

		playerDefaultData = (TextAsset)Resources.Load("Player/playerDefault",typeof(TextAsset));
		StringReader reader = new StringReader(playerDefaultData.text);
		data = reader.ReadToEnd();
		reader.Close();

		string[] dataSplit; //lines
		// Splitting on newline keeps any carriage returns on the lines, and WriteLine then adds
		// its own line ending.
		dataSplit = data.Split('\n');

		// Overwrites player1.txt completely with the default data.
		StreamWriter writer = new StreamWriter(Application.persistentDataPath+"/player1.txt");

		for(int i = 0;i<dataSplit.Length;i++)
			writer.WriteLine(dataSplit[i]);
			
		writer.Flush();
		writer.Close();



	}
}
