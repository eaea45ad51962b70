/*
 * Runs a stage-select screen with two views. Start runs its setup only once, guarded by firstTime.
 * It lays out the GUITextures and GUITexts by scaling an 800x480 design to the screen, reads
 * progress from player1.txt and fills the labels for the first page. Update calls updateAnimatedUI
 * every frame, and the animations there decide when buttonReady turns true; only then are Escape
 * and touches acted on. planetBg.enabled switches the views: enabled means the planet view, and
 * disabled means the twelve-button stage list for one planet. After loadScreen, Update stops
 * handling input and only animates the loading text.
 */
using UnityEngine;
using System.IO;

[System.Serializable]

public partial class StageMenu : MonoBehaviour {

    /// <summary>
    /// Pixels per second by which stageMenu1 grows in height; set to twice the screen height, so
    /// the panel opens in about half a second.
    /// </summary>
    public int speed1;
    /// <summary>
    /// Pixels per second by which stageMenu2 slides up to its resting top of 0.
    /// </summary>
    public int speed2;

	/// <summary>
	/// Pixels per second for the select buttons' shift; the shift is forced to at least 1 pixel per
	/// frame.
	/// </summary>
	public int speed3;

	public GUITexture background;
	public GUITexture planetBg;
    
	/// <summary>
	/// One entry per planet, sized from planetPos in Start, so there are five.
	/// </summary>
	public GUITexture[] planets;
	
	public GUITexture stageMenu1;
	public GUITexture stageMenu2;

	public GUITexture button;
	public GUITexture button2;

    public GUIText percentage;
    
	public bool loading = false;
    public AsyncOperation loadingOperation;

    public GUITexture[] selectButton;
    /// <summary>
    /// Rest rects of the select buttons, taken right after layout; the slide offset is applied to
    /// these, and backMenu puts them back.
    /// </summary>
    public Rect[] selectOriginalPos;
    public GUIText[] selectButtonText;
    public GUIText[] stageStatusText;
    /// <summary>
    /// Pixels the select buttons have shifted left and up so far; it counts up to
    /// selectButtonMaxHeight. Start and backMenu reset it to 0.
    /// </summary>
    public int selectButtonSpeed;
    public int selectButtonMaxHeight;

    public GUITexture stageText;
    public int stageTextMaxHeight;

    /// <summary>
    /// Page index, one page per planet; changePage clamps it to 0..planets.Length-1.
    /// </summary>
    public int pageNo;

    public string[] stages;
    /// <summary>
    /// Per stage: 0 locked, 1 open, 2 cleared, as filled by loadStageData.
    /// </summary>
    public int[] stageStatus;

    /// <summary>
    /// False while an entry animation is running; it gates all input in Update.
    /// </summary>
    public bool buttonReady;

    public GUIText stageTitle;
    public int stageCleared;
    public int maxStage;

    /// <summary>
    /// Planet positions in 800x480 design pixels; kept apart from planetPos so that scaling
    /// planetPos in Start leaves these for the label layout.
    /// </summary>
    public int[][] planetOriginalPos = new int[][] { new int[] {84, 342}, new int[] {320, 360}, new int[] {480, 224}, new int[] {106, 80}, new int[] {361, 34} };
    
	public int[][] planetPos = new int[][] { new int[] {84, 342}, new int[] {320, 360}, new int[] {480, 224}, new int[] {106, 80}, new int[] {361, 34} };
    /// <summary>
    /// Per planet: [0] a bob phase kept in 0..8 and [1] a direction of +1 or -1.
    /// </summary>
    public float[,] planetMove;
    public GUIText[] planetText; 
    public int planetWidth;
    public int planetHeight;

    /// <summary>
    /// Index of the planet now flying in; the planets arrive one after another.
    /// </summary>
    public int nextPlanet;
    /// <summary>
    /// Highest planet index that has a non-locked stage; taps on later planets are ignored.
    /// </summary>
    public int unlockedPlanet;

    public SoundPlayer soundPlayer;

    public PermanentVariable permanentVariable;

    public bool firstTime = true;

	// Use this for initialization
	public virtual void Start () {

        if (firstTime)
        {
            firstTime = false;

            // 5 planets times 12 stages; changePage reads up to index pageNo*12+11, which is 59 on
            // the last page.
            maxStage = 60;
            
            background = updateUIPosition(0, 0, 800, 480, "Background");
		    planetBg = updateUIPosition(0, 0, 648, 480, "galaxy");
		
		    // Must be allocated before getAlignmentData, which fills it and sizes the label arrays
		    // from its length.
		    planets = new GUITexture[planetPos.Length];

            getAlignmentData();

		    for(int i=0; i<planetOriginalPos.Length; i++)
		    {
			    // Integer math: on a 1600-wide screen, planet 0's x of 84 becomes 84*1600/800 =
			    // 168.
			    planetPos[i][0] = planetOriginalPos[i][0] * Constants.screenWidth/800;
			    planetPos[i][1] = planetOriginalPos[i][1] * Constants.screenHeight/480;
		    }

            // Zero height at the vertical middle; updateAnimatedUI grows it outward to full
            // height.
            stageMenu1 = updateUIPosition(0, 240, 645, 0, "stage1");
            // Starts a full design height below the screen and slides up to 0.
            stageMenu2 = updateUIPosition(648, -480, 152, 480, "stage2");
		
		    stageTitle = updateTextPosition(120, 435, "stage_name");
		    // Starts at the top edge and eases down to stageTextMaxHeight.
		    stageText = updateUIPosition(740, 480, 50, 191, "stage_text");

		    selectButton = new GUITexture[12];
            selectOriginalPos = new Rect[12];
            selectButtonText = new GUIText[12];
            stageStatusText = new GUIText[12];

            for (int i = 0; i < 6; i++)
		    {
			    selectButton[i] = updateUIPosition(81, 329 - i*61, 225, 47, "selectbutton" + (i + 1));
                selectOriginalPos[i] = selectButton[i].pixelInset;
			    selectButton[i].enabled = false;
			
			    selectButtonText[i] = updateTextPosition(85, 358 - i * 61, "selecttext" + (i + 1));
			    selectButtonText[i].enabled = false;
                
			    stageStatusText[i] = updateTextPosition(275, 358 - i * 61, "statustext" + (i + 1));
			    stageStatusText[i].enabled = false;
		    }
		
		    // The right column repeats the left one 278 design pixels over and 10 lower, so
		    // indices 6..11 are the second column.
		    for (int i = 6; i < 12; i++)
		    {
			    selectButton[i] = updateUIPosition(359, 319 - (i-6)*61, 225, 47, "selectbutton" + (i + 1));
                selectOriginalPos[i] = selectButton[i].pixelInset;
                selectButton[i].enabled = false;
			
			    selectButtonText[i] = updateTextPosition(363, 348 - (i-6) * 61, "selecttext" + (i + 1));
			    selectButtonText[i].enabled = false;
                
			    stageStatusText[i] = updateTextPosition(553, 348 - (i-6) * 61, "statustext" + (i + 1));
			    stageStatusText[i].enabled = false;
		    }
		
		    button = updateUIPosition(653, 0, 147, 74, "button");
		    button2 = updateUIPosition(653, 100, 147, 74, "button2");
		
		    // These labels are only positioned and are not kept in fields.
		    updateTextPosition(683, 20, "back_text");
		    updateTextPosition(683, 120, "equip_text");
		
		    percentage = updateTextPosition(790, 4, "percentage");
		    percentage.enabled = false;

    		
		    speed1 = 2 * Constants.screenHeight;
		    speed2 = Constants.screenHeight;
		    speed3 = 7 * Constants.screenWidth/800;
		    // The total button shift, 15 design pixels scaled by width.
		    selectButtonMaxHeight = 15 * Constants.screenWidth/800;
            selectButtonSpeed = 0;

		    stageTextMaxHeight = 200 * Constants.screenHeight/480;
		
		    pageNo = 0;

		    // Must come before changePage, which reads stages and stageStatus; it also sets
		    // unlockedPlanet.
		    loadStageData();
		    changePage(0);
		    
		    buttonReady = false;

            GameObject go = GameObject.Find("PermanentVariable");
            if (go != null)
            {
                permanentVariable = (PermanentVariable) go.GetComponent("PermanentVariable");

                if (permanentVariable.currentStage > 0)
                {
                    // Stages are 1-based with 12 per page, so stage 13 opens page 1; resetStageMenu
                    // then skips the planet view.
                    selectPage((permanentVariable.currentStage-1) / 12);
                    // Leaves planetBg disabled, so the first frames animate the stage panel open.
                    resetStageMenu();
                }
            }
            // Created after the possible resetStageMenu call, which is fine because nothing there
            // plays a sound.
            soundPlayer = new SoundPlayer(audio);
            // Without a PermanentVariable object, sound is on.
            soundPlayer.setSound(permanentVariable == null || permanentVariable.soundOn);

            soundPlayer.loadSound("RELOAD_SOUND", "Sounds/Reload");
        }
    }

	public virtual void Update ()
	{
		if (!loading)
		{
			updateAnimatedUI();

			// Input counts only once the current view has finished animating in.
			if (buttonReady)
			{
				if (Input.GetKeyDown(KeyCode.Escape))
					backMenu();
				else
				{
					foreach (Touch t in Input.touches)
					{
						// Only the touch with fingerId 0 is handled, and only on the frame it
						// begins.
						if (t.fingerId < 1)
						if (t.phase == TouchPhase.Began)
						{
							// The back button is tested first, so it wins where it overlaps other
							// areas.
							if (button.pixelInset.Contains(t.position))
								backMenu();
							else if (button2.pixelInset.Contains(t.position))
								loadScreen(3);
							else if (planetBg.enabled)
							{
								// Planets past the last unlocked one do not open.
								for (int i = 0; i <= unlockedPlanet; i++)
								{
									if (planets[i].pixelInset.Contains(t.position))
									{
										selectPage(i);
										resetStageMenu();
									}
								}
							}
							else
							{
								// Button i of the page is stage pageNo*12+i+1; a locked stage does
								// nothing.
								for (int i = 0; i < 12; i++)
								{
									if (selectButton[i].pixelInset.Contains(t.position) && stageStatus[pageNo*12 + i] > 0)
									{
										permanentVariable.currentStage = pageNo*12 + i + 1;
										soundPlayer.play("RELOAD_SOUND", false);
										loadScreen(2);
									}
								}
							}
						}
					}
				}
			}
		}
		else
		{
			// Cycles one, two and three dots across each second of real time, which keeps running
			// while the game is paused.
			if (Time.realtimeSinceStartup%1 <= 0.33f)
				percentage.text = "loading.";
			else if (Time.realtimeSinceStartup%1 <= 0.66f)
				percentage.text = "loading..";
			else
				percentage.text = "loading...";
		}
	}

    public virtual void getAlignmentData()
	{
		// Full planet size; a planet grows to this as it reaches its target.
		planetWidth = 102 * Constants.screenWidth/800;
		planetHeight = 109 * Constants.screenHeight/480;

        // Two labels per planet at i*2 and i*2+1, found by the names planettext1 to planettext10.
        planetText = new GUIText[planets.Length*2];
        planetMove = new float[planets.Length,2];

		for (var i = 0; i < planets.Length; i++)
		{
			// Raw design coordinates are passed because updateTextPosition scales them itself; the
			// labels sit 80 and 65 design pixels above the planet's corner.
			planetText[i*2] = updateTextPosition(planetOriginalPos[i][0]+ 9, planetOriginalPos[i][1] + 80, "planettext" + (i*2+1));
			planetText[i*2].enabled = false;
			planetText[i*2+1] = updateTextPosition(planetOriginalPos[i][0] + 9, planetOriginalPos[i][1] + 65, "planettext" + (i*2+2));
			planetText[i*2+1].enabled = false;
			
			// Each planet restarts at the screen middle (design 349,186 after integer halving)
			// with zero size, ready to fly out.
			planets[i] = updateUIPosition(400-102/2, 240-109/2, 0, 0, "planet" + (i + 1));

            // Random.Range on ints excludes the upper bound: the phase is 0..8, and the direction
            // 0 or 1 becomes -1 or 1.
            planetMove[i,0] = Random.Range(0,9);
			planetMove[i,1] = Random.Range(0,2);
			if (planetMove[i,1] == 0)
				planetMove[i,1] = -1;
		}

	    // Restarts the one-at-a-time fly-in from planet 0.
	    nextPlanet = 0;
	}

    public virtual GUITexture updateUIPosition(int x, int y, int w, int h, string  @object)
	{
		// Scales the 800x480 design to the screen with integer division, so for example x=648 on a
		// 1280-wide screen gives 1036. A missing object name makes GetComponent throw.
		var cx = x * Constants.screenWidth/800;
		var cy = y * Constants.screenHeight/480;
		var cw = w * Constants.screenWidth/800;
		var ch = h * Constants.screenHeight/480;
		var gui  = GameObject.Find(@object).GetComponent(typeof(GUITexture)) as GUITexture;
		gui.pixelInset = new Rect(cx, cy, cw, ch);
		return gui;
	}

    public virtual GUIText updateTextPosition(int x, int y, string @object)
	{
		var cx = x * Constants.screenWidth/800;
		var cy = y * Constants.screenHeight/480;
	    var text = GameObject.Find(@object).GetComponent(typeof(GUIText)) as GUIText;
		text.pixelOffset = new Vector2(cx, cy);
		return text;
	}

    /// <summary>
    /// Switches to the planet view and replays its fly-in: getAlignmentData rebuilds the label and
    /// bob arrays and puts the planets back at the center.
    /// </summary>
    public virtual void resetPlanetMenu()
	{
        getAlignmentData();
		buttonReady = false;
		
		planetBg.enabled = true;
		for (var i = 0; i < planets.Length; i++)
		{
			planets[i].enabled = true;
			
			planetText[i*2] = updateTextPosition(planetOriginalPos[i][0]+ 9, planetOriginalPos[i][1] + 80, "planettext" + (i*2+1));
			planetText[i*2+1] = updateTextPosition(planetOriginalPos[i][0] + 9, planetOriginalPos[i][1] + 65, "planettext" + (i*2+2));
			
			planetMove[i,0] = Random.Range(0,9);
			var offset1 = planetText[i*2].pixelOffset;
			// Drops both labels by 4 pixels plus the new phase, so they start bobbing level with
			// their planet's phase.
			offset1.y = planetText[i*2].pixelOffset.y - (4+planetMove[i,0]);
			planetText[i*2].pixelOffset = offset1;
			var offset2 = planetText[i*2+1].pixelOffset;
			offset2.y = planetText[i*2+1].pixelOffset.y - (4+planetMove[i,0]);
			planetText[i*2+1].pixelOffset = offset2;
			
			planetMove[i,1] = Random.Range(0,2);
			if (planetMove[i,1] == 0)
				planetMove[i,1] = -1;	
		}
	    

	}

	/// <summary>
	/// Collapses the stage panel to zero height and hides the planet view, so the next frames run
	/// the stage entry animation. This relies on selectButtonSpeed already being 0.
	/// </summary>
	public virtual void resetStageMenu()
	{	
		stageMenu1 = updateUIPosition(0, 240, 645, 0, "stage1");
		stageTitle.enabled = false;
		
		for (int i = 0; i < 12; i++)
		    selectButton[i].enabled = false;
		
		for (int i = 0; i < planetText.Length; i++)
            planetText[i].enabled = false;
        planetBg.enabled = false;


		for (int i = 0; i < planets.Length; i++)
			planets[i].enabled = false;
		
		buttonReady = false;
	}

	public virtual void updateAnimatedUI()
	{
	    // Three cases: the stage list is animating in, the planets are flying in, or the planets
	    // bob idly. The panel slide at the end runs in every case.
	    if (!planetBg.enabled)
		{
			if (stageMenu1.pixelInset.height < Constants.screenHeight)
			{
				int newTop = (int)stageMenu1.pixelInset.top;
				var newHeight = stageMenu1.pixelInset.height;
				
				// The top drops by half the growth, so the panel opens symmetrically around the
				// middle: at 480 high and a 0.02 s frame, height grows by 19.2 and the top drops
				// by 9.6.
				newTop = (int)(newTop - speed1*Time.deltaTime/2);
				newHeight += speed1*Time.deltaTime;
				
				// Snaps to exactly full screen, so the next frames go on to the button slide.
				if (newHeight >= Constants.screenHeight)
				{
					newTop = 0;
					newHeight = Constants.screenHeight;
					
					stageTitle.enabled = true;
					
					for (var i = 0; i < 12; i++)
					    selectButton[i].enabled = true;
				}
				
				stageMenu1.pixelInset = new Rect(stageMenu1.pixelInset.left, newTop, stageMenu1.pixelInset.width, newHeight);
			}
            else if (selectButtonSpeed < selectButtonMaxHeight)
			{
				var move = (int)(speed3 * Time.deltaTime);
				// At 800 wide speed3 is 7, and 7*0.016 truncates to 0, so the minimum makes the
				// 15-pixel slide take about 15 frames.
				if (move < 1)
					move = 1;
                selectButtonSpeed += move;

				// On reaching the full shift, the labels appear, the sound plays and input is
				// enabled.
				if (selectButtonSpeed >= selectButtonMaxHeight)
				{
					selectButtonSpeed = selectButtonMaxHeight;
                    for (var i = 0; i < 12; i++)
					{
						selectButtonText[i].enabled = true;
						stageStatusText[i].enabled = true;
					}
					soundPlayer.play("RELOAD_SOUND", false);
					buttonReady = true;
				}
                for (int i = 0; i < 12; i++)
                    selectButton[i].pixelInset = new Rect(selectOriginalPos[i].left - selectButtonSpeed, selectOriginalPos[i].top + selectButtonSpeed, selectButton[i].pixelInset.width, selectButton[i].pixelInset.height);
			}
		}
		else if (!buttonReady)
		{// show the planet number and stage 
			// move stays true only if, on this frame, each axis either was already on target or
			// snapped onto it; otherwise the planet has not arrived.
			var move = true;
			int newX = (int)planets[nextPlanet].pixelInset.left;
			int newY = (int)planets[nextPlanet].pixelInset.top;
			int distX;
			int distY;
			if (planets[nextPlanet].pixelInset.left != planetPos[nextPlanet][0])
			{
				if (planets[nextPlanet].pixelInset.left > planetPos[nextPlanet][0])
				{
					// Eases by a third of the remaining gap each frame, at least 1 pixel: a gap of
					// 265 moves 88.
					distX = (int)((planets[nextPlanet].pixelInset.left-planetPos[nextPlanet][0])/3);
					if (distX < 1)
						distX = 1;
				}
				else
				{
					distX = (int)((planets[nextPlanet].pixelInset.left-planetPos[nextPlanet][0])/3);
					if (distX > -1)
						distX = -1;	
				}
				newX = (int)(planets[nextPlanet].pixelInset.left - distX);
				
				if (distX > 0 )
				{
					if (newX < planetPos[nextPlanet][0])
						newX = planetPos[nextPlanet][0];
					else
						move = false;
				}
				else
				{
					if (newX > planetPos[nextPlanet][0])
						newX = planetPos[nextPlanet][0];
					else
						move = false;
				}
			}
			
			if (planets[nextPlanet].pixelInset.top != planetPos[nextPlanet][1])
			{
				if (planets[nextPlanet].pixelInset.top > planetPos[nextPlanet][1])
				{
					distY = (int)((planets[nextPlanet].pixelInset.top-planetPos[nextPlanet][1])/3);
					if (distY < 1)
						distY = 1;
				}
				else
				{
					distY = (int)((planets[nextPlanet].pixelInset.top-planetPos[nextPlanet][1])/3);
					if (distY > -1)
						distY = -1;	
				}
				newY = (int)(planets[nextPlanet].pixelInset.top - distY);
				
				if (distY > 0)
				{
					if (newY < planetPos[nextPlanet][1])
						newY = planetPos[nextPlanet][1];
					else
						move = false;
				}
				else
				{
					if (newY > planetPos[nextPlanet][1])
						newY = planetPos[nextPlanet][1];
					else
						move = false;
				}
			}
			
			// Size follows progress along the path: max is the target's distance from the origin
			// and curr is the remaining distance. Target (84,342) gives max 352; from the start
			// (349,186) curr is 307, so the width is 45*102/352 = 13.
			var max =  (int)Vector2.Distance(new Vector2(0,0) , new Vector2(planetPos[nextPlanet][0],planetPos[nextPlanet][1]));
			var curr = (int)Vector2.Distance(new Vector2(planets[nextPlanet].pixelInset.x, planets[nextPlanet].pixelInset.y), new Vector2(planetPos[nextPlanet][0], planetPos[nextPlanet][1]));
			if (curr < 0)
				curr = 0;
			if (curr > max)
				curr = max;
			
			// Uses the position from before this frame's move, so full size is reached on the
			// frame the planet is found at its target.
			var width = (max - curr)*planetWidth/max;
			if (width < 0)
				width = 0;
			var height = (max - curr)*planetHeight/max;
			if (height < 0)
				height = 0;
			planets[nextPlanet].pixelInset = new Rect(newX, newY, width, height);
			
			// Arrival shows the planet's labels and hands over to the next planet; after the last
			// one, input is enabled.
			if (move)
			{
				planetText[nextPlanet*2].enabled = true;
				planetText[nextPlanet*2+1].enabled = true;
					
				nextPlanet += 1;
				if (nextPlanet >= planets.Length)
					buttonReady = true;
			}
		}
		else
		{	
			for (var i = 0; i < planets.Length; i++)
			{
				// The phase moves 2 per second, and the planet and both labels move by the same
				// amount. Crossing 8 or 0 reverses the direction, giving a bob of about 8 pixels
				// each way over 4 seconds.
				planetMove[i,0] += planetMove[i,1] * Time.deltaTime * 2;
				var newY = planets[i].pixelInset.y + planetMove[i,1] * Time.deltaTime * 2;
			    
			    var temp = planets[i].pixelInset;
			    temp.y = newY;
			    planets[i].pixelInset = temp;

				var newTextY  = (planetText[i*2].pixelOffset.y + planetMove[i,1] * Time.deltaTime * 2);
			    var temp2 = planetText[i*2].pixelOffset;
			    temp2.y = newTextY;
			    planetText[i*2].pixelOffset = temp2;
			    
			    var newText2Y  = (planetText[i*2+1].pixelOffset.y + planetMove[i,1] * Time.deltaTime*2);
			    var temp3 = planetText[i*2+1].pixelOffset;
			    temp3.y = newText2Y;
			    planetText[i*2+1].pixelOffset = temp3;
				
				if (planetMove[i,0] > 8)
				{
					planetMove[i,0] = 8;
					planetMove[i,1] = -1;
				}
				
				if (planetMove[i,0] < 0)
				{
					planetMove[i,0] = 0;
					planetMove[i,1] = 1;
				}
			}
		}
		
	    // The side panel slides up first; only after it reaches 0 does stageText start moving.
	    if (stageMenu2.pixelInset.top < 0)
	    {
	        int newTop = (int)stageMenu2.pixelInset.top;
	        
	        newTop = (int)(newTop + speed2*Time.deltaTime);
	        
	        if (newTop > 0)
	            newTop = 0;
	        stageMenu2.pixelInset = new Rect(stageMenu2.pixelInset.left, newTop, stageMenu2.pixelInset.width, stageMenu2.pixelInset.height);
	    }
	    else if (stageText.pixelInset.top > stageTextMaxHeight)
	    {
            int newTop = (int)stageText.pixelInset.top;
	        // Eases down by an eighth of the remaining gap, at least 1 pixel: from 480 to 200, the
	        // first step is 35.
	        var move = (int)((stageText.pixelInset.top-stageTextMaxHeight) / 8);
	        if (move < 1)
	            move = 1;
	        newTop -= move;
	        if (newTop < stageTextMaxHeight)
	            newTop = stageTextMaxHeight;
	        
	        stageText.pixelInset = new Rect(stageText.pixelInset.left, newTop, stageText.pixelInset.width, stageText.pixelInset.height);
	    } 
	}
	
	public virtual void selectPage(int index)
	{
		pageNo = index;
		// A step of 0 only re-clamps pageNo and refreshes the twelve labels.
		changePage(0);
	}

	public virtual void loadStageData()
	{
		// Throws if the file is missing, has fewer than 17 lines, or that line does not parse as
		// an integer.
		var sr = File.OpenText(Application.persistentDataPath + "/player1.txt");
		var input = sr.ReadToEnd();
		sr.Close();
		var results = input.Split('\n');

		// Line 16 is the highest cleared stage: the stages up to it are cleared (2), the next one
		// is open (1) and the rest are locked (0).
		stageCleared = int.Parse(results[16]);

		stages = new string[maxStage];
		stageStatus = new int[maxStage];
		for (int i = 0; i < maxStage; i++)
		{
			// With stageCleared 13, stages 1 to 13 are cleared, stage 14 is open, and
			// unlockedPlanet becomes 13/12 = 1.
			stages[i] = "Stage " + (i + 1);
			if (i + 1 <= stageCleared)
				stageStatus[i] = 2;
			else if (i + 1 == stageCleared + 1)
				stageStatus[i] = 1;
			else
				stageStatus[i] = 0;

			// Twelve stages to a planet; the planet of the last stage that is not locked (the
			// open one) is the last planet that can be opened.
			if (stageStatus[i] > 0)
				unlockedPlanet = i / 12;
		}
	}

	public virtual void changePage(int step)
	{
		// Example: page 2 shows stages 25 to 36; a step past the last planet is clamped back to
		// index 4.
		pageNo += step;
		if (pageNo < 0)
			pageNo = 0;
		if (pageNo > planets.Length - 1)
			pageNo = planets.Length - 1;

		stageTitle.text = "Planet " + (pageNo + 1);
		for (int i = 0; i < 12; i++)
		{
			selectButtonText[i].text = stages[pageNo*12 + i];
			if (stageStatus[pageNo*12 + i] == 2)
				stageStatusText[i].text = "Cleared";
			else if (stageStatus[pageNo*12 + i] == 1)
				stageStatusText[i].text = "Open";
			else
				stageStatusText[i].text = "Locked";
		}
	}

	public virtual void backMenu()
	{
		// From the planet view, back leaves the screen; from a stage page, it returns to the
		// planet view.
		if (planetBg.enabled)
			loadScreen(0);
		else
		{
			// The stage panel and its buttons are closed again, so that the next page opens the
			// way the first did and buttonReady turns true again.
			stageMenu1 = updateUIPosition(0, 240, 645, 0, "stage1");
			stageTitle.enabled = false;
			for (int i = 0; i < 12; i++)
			{
				selectButton[i].pixelInset = selectOriginalPos[i];
				selectButton[i].enabled = false;
				selectButtonText[i].enabled = false;
				stageStatusText[i].enabled = false;
			}
			selectButtonSpeed = 0;
			resetPlanetMenu();
		}
	}


    public virtual void loadScreen(int screen)
    {
        // From now on, Update skips input and animation. The level is chosen by build index: 0 for
        // back, 2 for a stage and 3 for the equip button.
        loading = true;
        percentage.enabled = true;

		
        var position = background.transform.position;
        position.z = 2;
        background.transform.position = position;
        loadingOperation = Application.LoadLevelAsync(screen);
	}

}
