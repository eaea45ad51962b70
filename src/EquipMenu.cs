/*
 * Drives the equipment screen: it lays out GUITexture and GUIText objects found by name, plays an
 * opening animation, then shows the player's level, stats, equipped weapons and an upgrade panel.
 * Start places everything from 800x480 design coordinates, hides it, and loads the save file and
 * the medal list. Update runs the animation until it calls enableAllUI, then routes taps to the
 * upgrade panel, the weapon buttons or a scene load. Points spent in the panel change only the
 * in-memory fields until closeUpgradeMenu calls savePlayerDetails, and a once-a-second check
 * unlocks play-time medals and queues them for a five-second banner.
 */
using UnityEngine;

[System.Serializable]
public partial class EquipMenu : MonoBehaviour {
	/// <summary>
	/// Start does its setup only while this is true and clears it at once, so a second Start call
	/// leaves the layout untouched.
	/// </summary>
	public bool firstTime=true;
	//==============================================//
	//============= GUITexture object ==============//
	//==============================================//
	public GUITexture background,
					  equipMenu1,
					  equipMenu2,
					  equipText;
	//==============================================//
	//============ GUITexture animation ============//
	//==============================================//
	public int speed1,
			   speed2,
			   equipTextMaxHeight;
	//==============================================//
	//=================== GUIText ==================//
	//==============================================//
	public GUITexture button; //back button
	/// <summary>
	/// Sized and filled by getAlignmentData; openUpgradeMenu and closeUpgradeMenu move some entries
	/// between the info column and the upgrade rows.
	/// </summary>
	public GUIText[] infoText,
					 infoValue; //info show to the user on the left
	public GUITexture[] gunIcon;
	public GUIText recoverText;
	public GUITexture recoverButton;
	public GUIText upgradeText;
	public GUITexture upgradeButton;
	public GUITexture[]	weaponButton;
	public GUIText[] weaponText;
	public int menuIndex;
	public GUIText percentage,
				   playerName;
	public GUITexture upgradeMenu;
	public GUIText armorUpgradetext;
	public GUITexture closeButton;
	public GUIText closeText;
	public GUIText[] addedValueText,
					 apText,
					 upgradeTexts;
	public GUITexture[] upgradeButtons,
						equipButtons;
	//==============================================//
	//============= Screen Alignment ===============//
	//==============================================//
	public bool loading;
	//=============== loading object ===============//
	public AsyncOperation loadingOperation;
	//==============================================//
	//=================== SOUND ====================//
	//==============================================//
	public SoundPlayer soundPlayer;
	//==============================================//
	//========= Player's Data from the file ========//
	//==============================================//
	public int player_lvl,
			   player_exp,
			   player_ap,
			   player_cash,
			   player_base_health,
			   player_base_retry,
			   player_base_def,
			   player_base_movement,
			   player_base_supply,
			   player_base_bonus;
	/// <summary>
	/// Points spent per stat: index 0 health, 1 retry, 2 def, 3 movement, 4 supply, 5 bonus, each
	/// capped by the matching maxUpgradeLvl entry.
	/// </summary>
	public int[] player_ap_slot;
	public int player_stage_clear;
	public string player_medals;
	public int player_kills;
	public int player_time_spent;
	/// <summary>
	/// realtimeSinceStartup of the last medal check; Update checks again once more than a second
	/// has passed.
	/// </summary>
	public float checkingTimer;
	//==============================================//
	//================= MEDAL ======================//
	//==============================================//
	public bool[] medalUnlocked;
	public float unlockedMedalTimer;
	/// <summary>
	/// Queue of up to five medal indexes waiting for the banner, front at index 0; -1 marks a free
	/// slot.
	/// </summary>
	public int[] unlockedMedals;
	public Medal[] medals;
	public GUITexture medalUnlockBG;
	public GUIText medalUnlockText;
	//==============================================//
	//================ SCREEN Alignment ============//
	//==============================================//
	public int[,] textPos,
				  valuePos;
	//==============================================//
	//================= HERO's Stat ================//
	//==============================================//
	public int[] tempAPSlot,
				 tempAddedValue;
	//==============================================//
	//========== Weapon details from file ==========//
	//==============================================//
	public int[] weaponList,
				 maxUpgradeLvl;
	/// <summary>
	/// Found by object name in Start and may stay null; it supplies the weapon manager, the sound
	/// setting and the session start time in seconds since midnight.
	/// </summary>
	public PermanentVariable permanentVariable;
	
	public virtual void  Start ()
	{
		if(firstTime)
		{
			int i,j;
			firstTime = false;
			background = updateUIPosition(0,0,800,480,"Background");
			// equipMenu1 starts at zero height on the middle line, equipMenu2 a full screen below,
			// and equipText just above the top edge, ready for updateAnimatedUI to bring them in.
			equipMenu1 = updateUIPosition(0,240,645,0,"equip1");
			equipMenu2 = updateUIPosition(648,-480,152,480,"equip2");
			equipText = updateUIPosition(740,480,50,150,"equip_text");
			// Must run before disableAllUI, which loops over the arrays this creates.
			getAlignmentData();
			gunIcon = new GUITexture[4];
			gunIcon[0] = updateUIPosition(370,315,120,60,"gun1");
			gunIcon[1] = updateUIPosition(370,240,120,60,"gun2");
			gunIcon[2] = updateUIPosition(370,166,120,60,"gun3");
			gunIcon[3] = updateUIPosition(370,28,120,60,"melee");
			recoverButton = updateUIPosition(20,270,188,36,"recoverbutton");
			recoverText = updateTextPosition(40,280,"recover_text");
			upgradeButton = updateUIPosition(20,340,188,36,"upgradebutton");
			upgradeMenu = updateUIPosition(107,31,586,419,"upgrade_menu");
			upgradeText = updateTextPosition(40,350,"upgrade_text");
			playerName = updateTextPosition(18,443,"player_name");
			armorUpgradetext = updateTextPosition(135,403,"armor_upgrade_text");
			addedValueText = new GUIText[6];
			apText = new GUIText[6];
			tempAPSlot = new int[6];
			tempAddedValue = new int[6];
			upgradeTexts = new GUIText[6];
			upgradeButtons = new GUITexture[6];
			// The extra 20 units below the first row open a gap between it and the others;
			// openUpgradeMenu places the info texts with the same formula so they line up with
			// these rows.
			for(i=0 ; i<6 ; i++)
			{
				j = 0;
				if(i == 0)	j = 0;
				else j = 20;
				addedValueText[i] = updateTextPosition(415,340-j-50*i,"added_value"+(i+1));
				apText[i] = updateTextPosition(680,340-j-50*i,"ap_text"+(i+1));
				upgradeTexts[i] = updateTextPosition(510,340-j-50*i,"upgrade_text"+(i+1));
				upgradeButtons[i] = updateUIPosition(480,330-j-50*i,139,36,"upgradebutton"+(i+1));
			}
			// Cap of points per slot, in player_ap_slot order; upgradeStat stops there and apText
			// shows points/cap.
			maxUpgradeLvl = new int[6];
			maxUpgradeLvl[0] = 30;
			maxUpgradeLvl[1] = 20;
			maxUpgradeLvl[2] = 25;
			maxUpgradeLvl[3] = 40;
			maxUpgradeLvl[4] = 40;
			maxUpgradeLvl[5] = 20;

			// Pixels per second: equipMenu1 grows to full height in half a second, and equipMenu2
			// rises a full screen in one second.
			speed1 = ((Constants.screenHeight)*2);
			speed2 = (Constants.screenHeight);
			
			unlockedMedals = new int[5];
			for(j=0 ; j<5 ; j++)
				unlockedMedals[j] = -1;
			medalUnlockBG = updateUIPosition(245,452,313,28,"medal_unlocked_bg");
			medalUnlockText = updateTextPosition(250,457,"medal_unlcoked_text");
			medalUnlockBG.enabled = false;
			medalUnlockText.enabled = false;
	
			// equipText stops at mid-screen, 240 of 480 design units.
			equipTextMaxHeight = (240*Constants.screenHeight/480);
			
			button = updateUIPosition(653,0,147,74,"button"); //back button coordinate
			updateTextPosition(683,20,"back_text"); //"back" text coordinate
			closeButton = updateUIPosition(545,378,147,74,"button2");
			closeText = updateTextPosition(570,400,"close_text");
			percentage = updateTextPosition(790,4,"percentage"); //percentage text coordinate
			percentage.enabled = false;
			// loadPlayerDetails writes into this array and into medalUnlocked, so both must exist
			// before it runs.
			player_ap_slot = new int[6];
			
			disableAllUI();
			medalUnlocked = new bool[29];
			loadPlayerDetails(); //load existing player data from file
			loadMedalText(); // load the medal name and description for future display
			
			// If the object is missing, updateWeaponList is skipped and the sound below defaults
			// to on.
			GameObject permanentObject = GameObject.Find("PermanentVariable");
			if(permanentObject != null)
			{
				permanentVariable = (PermanentVariable)permanentObject.GetComponent("PermanentVariable");
				updateWeaponList();
			}

			soundPlayer = new SoundPlayer(this.audio);
			soundPlayer.setSound(permanentVariable == null || permanentVariable.soundOn);
			
			soundPlayer.loadSound("RELOAD_SOUND","Sounds/Reload");
		}
	}

	/// <summary>
	/// Hides every element so only the background, back button and animated panels show during the
	/// opening animation.
	/// </summary>
	public virtual void  disableAllUI ()
	{
		int i;
		recoverButton.enabled = false;
		recoverText.enabled = false;
		upgradeButton.enabled = false;
		upgradeText.enabled = false;
		playerName.enabled = false;
		upgradeMenu.enabled = false;
		armorUpgradetext.enabled = false;
		closeButton.enabled = false;
		closeText.enabled = false;
		for(i=0 ; i<4 ; i++)
			gunIcon[i].enabled = false;
		for(i=0 ; i<infoText.Length ; i++)
			infoText[i].enabled = false;
		for(i=0 ; i<infoValue.Length ; i++)
			infoValue[i].enabled = false;
		for(i=0 ; i<weaponText.Length ; i++)
			weaponText[i].enabled = false;
		for(i=0 ; i<weaponButton.Length ; i++)
			weaponButton[i].enabled = false;
		for(i=0 ; i<6 ; i++)
		{
			addedValueText[i].enabled = false;
			apText[i].enabled = false;
			upgradeTexts[i].enabled = false;
			upgradeButtons[i].enabled = false;
		}
		for(i=0 ; i<equipButtons.Length ; i++)
			equipButtons[i].enabled = false;
	}
	
	/// <summary>
	/// Called once, when the opening animation completes. Constants.equipMenuIndex 1 shows the
	/// recover button, any other value the upgrade button; gun icons show only for filled slots, so
	/// weaponList must already be set by updateWeaponList.
	/// </summary>
	public virtual void  enableAllUI ()
	{
		int i;
		if(Constants.equipMenuIndex == 1)
		{
			recoverButton.enabled = true;
			recoverText.enabled = true;
		}
		else
		{
			upgradeButton.enabled = true;
			upgradeText.enabled = true;
		}
		playerName.enabled = true;
		for(i=0 ; i<4 ; i++)
		{
			if(weaponList[i] >= 0) gunIcon[i].enabled = true;
		}
		for(i=0 ; i<infoText.Length ; i++)
			infoText[i].enabled = true;
		for(i=0 ; i<infoValue.Length; i++)
			infoValue[i].enabled = true;
		for(i=0 ; i<weaponText.Length ; i++)
			weaponText[i].enabled = true;
		for(i=0 ; i<weaponButton.Length ; i++)
			weaponButton[i].enabled = true;
		// Statuses 3 to 6 map to equipButtons 0 to 3, so status 5 lights equip_button3; any other
		// status lights none.
		if(permanentVariable.weaponManager.currentEquippedWeapon > -1)
		{
			int weaponIndex = permanentVariable.weaponManager.currentEquippedWeapon;
			if(weaponIndex >=0  && 
				permanentVariable.weaponManager.weapon[weaponIndex].status >= 3
				&& permanentVariable.weaponManager.weapon[weaponIndex].status <= 6)
			{
				equipButtons[permanentVariable.weaponManager.weapon[weaponIndex].status-3].enabled = true;	
			}
		}
	}
	
	/// <summary>
	/// Builds the info, weapon and equip elements from design coordinates, matching row i to the
	/// object whose name ends in i+1. The info coordinates are also kept in textPos and valuePos,
	/// because openUpgradeMenu moves some of these texts and closeUpgradeMenu needs the originals
	/// back.
	/// </summary>
	public virtual void  getAlignmentData ()
	{
		int[][] infoTextCoor = new int[][] { 
			new int[] {20,420}, //info_text1
			new int[] {120,420}, //info_text2
			new int[] {350,420}, //info_text3
			new int[] {350,440},
			new int[] {25,380},
			new int[] {22,307},
			new int[] {22,238},
			new int[] {22,187},
			new int[] {22,139},
			new int[] {22,90},
			new int[] {22,40},
			new int[] {260,380},
			new int[] {266,348},
			new int[] {266,273},
			new int[] {266,199},
			new int[] {260,93},
			new int[] {266,61}
		};
		int[][] infoValueCoor = new int[][] { 
			new int[] {75,420}, //info_value1
			new int[] {150,420}, //info_value2
			new int[] {480,420},
			new int[] {440,440},
			new int[] {245,307}, //info_value5
			new int[] {245,238}, //info_value6
			new int[] {245,187}, //info_value7
			new int[] {245,139}, //info_value8
			new int[] {245,90}, //info_value9
			new int[] {245,40}, //info_value10
			new int[] {290,322},
			new int[] {290,247},
			new int[] {290,173}
		};
		int[][] weaponButtonCoor = new int[][] { 
			new int[] {492,324,139,36}, //recover or upgrade button 1
			new int[] {492,249,139,36}, //recover or upgrade button 2
			new int[] {492,175,139,36}, //recover or upgrade button 3
			new int[] {492,37,139,36} //recover or upgrade button 4
		};
		int[][] weaponTextCoor = new int[][] { 
			new int[] {518,334}, //recover or upgrade text 1
			new int[] {518,259},
			new int[] {518,185},
			new int[] {518,47}
		};
		int[][] equipCoor = new int[][] { 
			new int[] {259,314,377,62},
			new int[] {259,239,377,62},
			new int[] {259,165,377,62},
			new int[] {259,27,377,62}
		};
		textPos = new int[infoTextCoor.Length, 2];
		valuePos = new int[infoValueCoor.Length, 2];
		infoText = new GUIText[infoTextCoor.Length];
		infoValue = new GUIText[infoValueCoor.Length];
		weaponText = new GUIText[weaponTextCoor.Length];
		weaponButton = new GUITexture[weaponButtonCoor.Length];
		equipButtons = new GUITexture[equipCoor.Length];
		for(int i=0 ; i<infoText.Length ; i++)
		{
			textPos[i,0] = infoTextCoor[i][0];
			textPos[i,1] = infoTextCoor[i][1];
			infoText[i] = updateTextPosition(infoTextCoor[i][0],infoTextCoor[i][1],"info_text"+(i+1));
		}
		for(int i=0 ; i<infoValue.Length ; i++)
		{
			valuePos[i,0] = infoValueCoor[i][0];
			valuePos[i,1] = infoValueCoor[i][1];
			infoValue[i] = updateTextPosition(infoValueCoor[i][0],infoValueCoor[i][1],"info_value"+(i+1));
		}
		for(int i=0 ; i<weaponText.Length ; i++)
			weaponText[i] = updateTextPosition(weaponTextCoor[i][0],weaponTextCoor[i][1],"weaponbutton_text"+(i+1));
		for(int i=0 ; i<weaponButton.Length ; i++)
			weaponButton[i] = updateUIPosition(weaponButtonCoor[i][0],weaponButtonCoor[i][1],weaponButtonCoor[i][2],weaponButtonCoor[i][3],"weaponbutton"+(i+1));
		for(int i=0 ; i<equipButtons.Length ; i++)
			equipButtons[i] = updateUIPosition(equipCoor[i][0],equipCoor[i][1],equipCoor[i][2],equipCoor[i][3],"equip_button"+(i+1));
	}
	
	/// <summary>
	/// Maps a point and size on the 800x480 design grid onto the real screen and applies it as the
	/// named texture's pixelInset. Multiplying before dividing keeps integer precision: x=370 on a
	/// 1280-wide screen gives 370*1280/800 = 592. GameObject.Find only finds active objects.
	/// </summary>
	public virtual GUITexture updateUIPosition (int x, int y, int w, int h, string @object)
	{
		int xPos = x*Constants.screenWidth/800;
		int yPos = y*Constants.screenHeight/480;
		int wPos = w*Constants.screenWidth/800;
		int hPos = h*Constants.screenHeight/480;
		GUITexture guiTexture = (GUITexture)GameObject.Find(@object).GetComponent(typeof(GUITexture));
		guiTexture.pixelInset = new Rect(xPos,yPos,wPos,hPos);
		return guiTexture;
	}
	
	/// <summary>
	/// Same scaling as updateUIPosition, applied as the text's pixelOffset; texts have no size to
	/// scale.
	/// </summary>
	public virtual GUIText updateTextPosition (int x, int y, string @object)
	{
		int xPos = x*Constants.screenWidth/800;
		int yPos = y*Constants.screenHeight/480;
		GUIText guiText = (GUIText)GameObject.Find(@object).GetComponent(typeof(GUIText));
		guiText.pixelOffset = new Vector2(xPos,yPos);
		return guiText;
	}
	/// <summary>
	/// Called each frame until loading starts. Grows equipMenu1 outward from its middle line,
	/// slides equipMenu2 up, and only once equipMenu2 is in place eases equipText down.
	/// </summary>
	public virtual void  updateAnimatedUI ()
	{
		int yPos;
		int speed;
		float height;
		if(!(equipMenu1.pixelInset.height >= Constants.screenHeight))
		{
			yPos = (int)equipMenu1.pixelInset.top;
			height = equipMenu1.pixelInset.height;
			yPos = (int)(yPos - speed1 * Time.deltaTime/2); //the screen will rise and bottom and increase upwards
			// Lowering the bottom by half the growth keeps the panel centred: on a 480-high screen
			// at 0.1 s per frame it grows 96 pixels and its bottom drops 48.
			height += (speed1 * Time.deltaTime);

			// Reaching full height snaps to the exact screen size and fires enableAllUI and the
			// reload sound; the outer check then fails, so this happens only once.
			if(!(height < Constants.screenHeight))
			{
				yPos = 0;
				height = (Constants.screenHeight);
				enableAllUI();	
				soundPlayer.play("RELOAD_SOUND",false);
			}	
			equipMenu1.pixelInset = new Rect(equipMenu1.pixelInset.left,yPos,equipMenu1.pixelInset.width,height);
		}
		if(!(equipMenu2.pixelInset.top >= 0))
		{
			yPos = (int)equipMenu2.pixelInset.top;
			yPos = (int)(yPos + speed2*Time.deltaTime);
			if(yPos > 0)
				yPos = 0;
			equipMenu2.pixelInset = new Rect(equipMenu2.pixelInset.left,yPos,equipMenu2.pixelInset.width,equipMenu2.pixelInset.height);
		}
		//animation for text bottom
		else if(!(equipText.pixelInset.top <= equipTextMaxHeight))
		{
			yPos = (int)equipText.pixelInset.top;
			// Moves one eighth of the remaining gap per frame, at least one pixel: from 480 toward
			// 240 the steps are 30, then 26, and so on.
			speed = (int)((equipText.pixelInset.top - equipTextMaxHeight)/8);
			if(speed < 1) speed = 1;
			yPos -= speed;
			if(yPos < equipTextMaxHeight) yPos = equipTextMaxHeight;
			equipText.pixelInset = new Rect(equipText.pixelInset.left,yPos,equipText.pixelInset.width,equipText.pixelInset.height);
		}
	}
	
	/// <summary>
	/// Writes twenty lines in a fixed order that loadPlayerDetails reads by position, so a new
	/// field must go at the same place in both. The level is not stored; getLvl derives it from the
	/// experience on load.
	/// </summary>
	public virtual void  savePlayerDetails ()
	{
		int i;
		System.IO.StreamWriter playerWriter = new System.IO.StreamWriter(Application.persistentDataPath+"/player1.txt");
		playerWriter.WriteLine(playerName.text);
		playerWriter.WriteLine(player_exp);
		playerWriter.WriteLine(player_ap);
		playerWriter.WriteLine(player_cash);
		playerWriter.WriteLine(player_base_health);
		playerWriter.WriteLine(player_base_retry);
		playerWriter.WriteLine(player_base_def);
		playerWriter.WriteLine(player_base_movement);
		playerWriter.WriteLine(player_base_supply);
		playerWriter.WriteLine(player_base_bonus);
		for(i=0 ; i<6 ; i++)
		{
			playerWriter.WriteLine(player_ap_slot[i]);
		}
		playerWriter.WriteLine(player_stage_clear);
		// Rebuilt from medalUnlocked as each unlocked index followed by a comma, so medals 0 and 6
		// give 0,6, with a trailing comma.
		player_medals = string.Empty;
		for(i=0 ; i<medalUnlocked.Length ; i++)
		{
			if(medalUnlocked[i] == true)
				player_medals += (i + ",");
		}
		playerWriter.WriteLine(player_medals);
		playerWriter.WriteLine(player_kills);
		System.DateTime systemTime = System.DateTime.Now;
		// Seconds since midnight; crossing midnight makes the difference negative, so a day is
		// added back: started at 86000 and saved at 100 gives 500.
		int currentSecond = systemTime.Hour*60*60+systemTime.Minute*60+systemTime.Second;
		int timeDifference = currentSecond-permanentVariable.startTime;
		if(timeDifference < 0)
			timeDifference += 24*60*60;
		// Moving the start to now means the next save or medal check counts only time after this
		// save.
		permanentVariable.startTime = currentSecond;
		player_time_spent += timeDifference;
		if(player_time_spent > 9999999)
			player_time_spent = 9999999;
		playerWriter.WriteLine(player_time_spent);
		playerWriter.Flush();
		playerWriter.Close();
	}
	
	/// <summary>
	/// Reads the lines in the order savePlayerDetails writes them.
	/// </summary>
	public virtual void  loadPlayerDetails ()
	{
		int i;
		System.IO.StreamReader playerReader = System.IO.File.OpenText(Application.persistentDataPath+"/player1.txt");
		string content = playerReader.ReadToEnd();
		playerReader.Close();
		
		// Fields are read by line index, so a file with fewer than twenty lines or a non-number in
		// a numeric line makes int.Parse or the index throw.
		string[] lines = content.Split('\n');
		playerName.text = lines[0];
		player_exp = int.Parse(lines[1]);
		player_ap = int.Parse(lines[2]);
		player_cash = int.Parse(lines[3]);
		player_base_health = int.Parse(lines[4]);
		player_base_retry = int.Parse(lines[5]);
		player_base_def = int.Parse(lines[6]);
		player_base_movement = int.Parse(lines[7]);
		player_base_supply = int.Parse(lines[8]);
		player_base_bonus = int.Parse(lines[9]);
		for(i=0 ; i<6 ; i++)
			player_ap_slot[i] = int.Parse(lines[10+i]);
		player_stage_clear = int.Parse(lines[16]);
		player_medals = lines[17];
		// The trailing comma leaves an empty last piece, which is skipped.
		string[] medalData = player_medals.Split(',');
		// An empty medal line splits into one empty piece, so the loop runs zero times.
		for(i=0 ; i<medalData.Length-1 ; i++)
			medalUnlocked[int.Parse(medalData[i])] = true;
		player_kills = int.Parse(lines[18]);
		player_time_spent = int.Parse(lines[19]);
		
		// getLvl needs player_exp and updatePlayerStats needs the AP slots, so both run only after
		// every line is read.
		getLvl(player_exp);
		updatePlayerStats();
	}
	
	/// <summary>
	/// AP, cash, the six stats and the upgrade rows' points. Health and the last four stats gain 10
	/// per point, lives 1 per point, as Control and SupplyMenu count them.
	/// </summary>
	public virtual void  updatePlayerStats ()
	{
		infoValue[2].text = ""+player_ap;
		infoValue[3].text = ""+player_cash;
		// For example, base health 100 with 3 points in slot 0 shows 130.
		infoValue[4].text = ""+(player_base_health + 10*player_ap_slot[0]);
		infoValue[5].text = ""+(player_base_retry + player_ap_slot[1]);
		infoValue[6].text = ""+(player_base_def + 10*player_ap_slot[2])+"%";
		infoValue[7].text = ""+(player_base_movement + 10*player_ap_slot[3])+"%";
		infoValue[8].text = ""+(player_base_supply + 10*player_ap_slot[4])+"sec";
		infoValue[9].text = ""+(player_base_bonus + 10*player_ap_slot[5])+"%";
		for(int i=0 ; i<6 ; i++)
			apText[i].text = player_ap_slot[i]+"/"+maxUpgradeLvl[i];
	}
	
	/// <summary>
	/// Slots 0 to 2 are the guns and slot 3 the melee weapon; -1 is an empty slot. Each name goes
	/// in the slot's label beside its icon, and a gun's ammo in the value under it.
	/// </summary>
	public virtual void  updateWeaponList ()
	{
		int i;
		// Must run before enableAllUI, which reads weaponList, and before any weapon button tap.
		weaponList = permanentVariable.weaponManager.getPlayerEquippedWeapon();
		for(i=0 ; i<4 ; i++)
		{
			string weaponName = "-";
			string ammo = "-";
			if(weaponList[i] >= 0)
			{
				weaponName = permanentVariable.weaponManager.weapon[weaponList[i]].weaponName;
				ammo = ""+permanentVariable.weaponManager.getMaxAmmo(weaponList[i]);
			}
			if(i < 3)
			{
				// Gun slots fill info_text13 to 15 and info_value11 to 13; the melee slot shows no
				// ammo and uses info_text17.
				infoText[12+i].text = weaponName;
				infoValue[10+i].text = ammo;
			}
			else
				infoText[16].text = weaponName;
		}
	}
	
	/// <summary>
	/// One point costs one AP, up to the slot's maxUpgradeLvl; nothing is saved until
	/// closeUpgradeMenu.
	/// </summary>
	public virtual void  upgradeStat (int slot)
	{
		// A tap with no AP left or at the cap changes nothing.
		if(player_ap > 0 && player_ap_slot[slot] < maxUpgradeLvl[slot])
		{
			player_ap--;
			player_ap_slot[slot]++;
			updatePlayerStats();
		}
	}
	
	/// <summary>
	/// Starts at level 1 with 50 experience needed, subtracting each level's need and raising the
	/// next by 17 percent, truncated. For 120 exp: 120-50 leaves 70 at level 2 with need 58; 70-58
	/// leaves 12 at level 3 with need 67, so it shows 3 and 12/67.
	/// </summary>
	public virtual void  getLvl (int exp)
	{
		int i = exp;		
		int lvl = 1;
		int expNeeded = 50;
		for(i=exp ; i>=expNeeded ; i-=expNeeded, expNeeded = (int)(1.17f*expNeeded))
		{
			lvl ++;
			// Level 50 is the cap; setting i to the need shows a full bar instead of the leftover
			// experience.
			if(lvl == 50)
			{
				i = expNeeded;
				break;
			}
		}
		player_lvl = lvl;
		infoValue[0].text = ""+lvl;
		infoValue[1].text = i+"/"+expNeeded;
	}
	
	public virtual void  checkMedalQualification ()
	{
		// Adds the unsaved time since the session start to the saved total, with the same midnight
		// wrap as savePlayerDetails, and unlocks medals 6, 7 and 8 at one hour, twelve hours and
		// one day of play.
		System.DateTime systemTime = System.DateTime.Now;
		int currentSecond = systemTime.Hour*60*60+systemTime.Minute*60+systemTime.Second;
		int timeDifference = currentSecond-permanentVariable.startTime;
		if(timeDifference < 0)
			timeDifference += 24*60*60;
		int i;
		for(i=6 ; i<=8 ; i++)
		{
			// Only locked medals are tested, so each is queued once; the unlock reaches the file
			// on the next savePlayerDetails.
			if(!medalUnlocked[i])
			{
				switch(i)
				{
					case 6:
						if(player_time_spent+timeDifference >= 3600)
						{
							medalUnlocked[i] = true;
							insertUnlockMedal(i);
						}
						break;
					case 7:
						if(player_time_spent+timeDifference >= 43200)
						{
							medalUnlocked[i] = true;
							insertUnlockMedal(i);
						}
						break;
					case 8:
						if(player_time_spent+timeDifference >= 86400)
						{
							medalUnlocked[i] = true;
							insertUnlockMedal(i);
						}
						break;
				}
			}
		}
	}

	/// <summary>
	/// Starts loading the scene with the given build index. The loading flag stops the animation
	/// and touch handling and makes Update cycle the dots in percentage.
	/// </summary>
	public virtual void  loadScreen (int screen)
	{
		loading = true;
		percentage.enabled = true;
		Vector3 position = background.transform.position;
		// GUI elements draw in z order; z 2 puts the background over the menu while the next scene
		// loads.
		position.z = 2;
		background.transform.position = position;
		loadingOperation = Application.LoadLevelAsync(screen);
	}
	
	/// <summary>
	/// Raises the background over the equip screen and moves info_text3, info_text6 to 11,
	/// info_value3 and info_value5 to 10 beside the upgrade rows; closeUpgradeMenu undoes it.
	/// </summary>
	public virtual void  openUpgradeMenu ()
	{
		int i,j;
		// What one more point adds to each stat, in the units updatePlayerStats shows.
		string[] addedValue = {"+10","+1","+10%","+10%","+10sec","+10%"};
		Vector3 position = background.transform.position;
		// z 1 sits between the equip screen at 0 and the loading cover at 2.
		position.z = 1;
		background.transform.position = position;
		upgradeMenu.enabled = true;
		armorUpgradetext.enabled = true;
		closeButton.enabled = true;
		closeText.enabled = true;
		// updateTextPosition finds the same named object, so reassigning the slot only moves it.
		infoText[2] = updateTextPosition(135,372,"info_text3");
		infoValue[2] = updateTextPosition(320,372,"info_value3");
		for(i=0 ; i<6 ; i++)
		{
			// The same rows as the upgrade buttons: 340, 270, 220, 170, 120, 70.
			if(i == 0)	j = 0;
			else j = 20;
			infoText[i+5] = updateTextPosition(135,340-j-50*i,"info_text"+(i+5+1));
			infoValue[i+4] = updateTextPosition(320,340-j-50*i,"info_value"+(i+4+1));
			addedValueText[i].text = addedValue[i];
			addedValueText[i].enabled = true;
			apText[i].enabled = true;
			upgradeTexts[i].enabled = true;
			upgradeButtons[i].enabled = true;
		}
	}
	
	/// <summary>
	/// Restores the positions kept by getAlignmentData, hides the panel and saves, so closing the
	/// panel is what writes spent AP to disk.
	/// </summary>
	public virtual void  closeUpgradeMenu ()
	{
		int i;
		Vector3 position = background.transform.position;
		position.z = 0;
		background.transform.position = position;
		upgradeMenu.enabled = false;
		armorUpgradetext.enabled = false;
		closeButton.enabled = false;
		closeText.enabled = false;
		infoText[2] = updateTextPosition(textPos[2,0],textPos[2,1],"info_text3");
		infoValue[2] = updateTextPosition(valuePos[2,0],valuePos[2,1],"info_value3");
		for(i=0 ; i<6 ; i++)
		{
			infoText[i+5] = updateTextPosition(textPos[i+5,0],textPos[i+5,1],"info_text"+(i+5+1));
			infoValue[i+4] = updateTextPosition(valuePos[i+4,0],valuePos[i+4,1],"info_value"+(i+4+1));
			addedValueText[i].enabled = false;
			apText[i].enabled = false;
			upgradeTexts[i].enabled = false;
			upgradeButtons[i].enabled = false;
		}
		savePlayerDetails();
	}
	
	/// <summary>
	/// Each line of Stage/medal is one medal as title1,title2,image,description, and its line
	/// number is the medal index used by medalUnlocked and the banner.
	/// </summary>
	public virtual void  loadMedalText ()
	{
		//load the txt file
		TextAsset medalText = (TextAsset)Resources.Load("Stage/medal",typeof(TextAsset));
		System.IO.StringReader reader = new System.IO.StringReader(medalText.text);
		var content = reader.ReadToEnd();
		reader.Close();
		
		//split the texts based on line
        string[] lines = content.Split('\n');
		string[] line = null;
		// The last piece after the final newline is dropped; a blank line leaves its entry null.
		medals = new Medal[lines.Length-1];
		for(int i=0 ; i<lines.Length-1 ; i++)
		{
			if(!lines[i].Trim().Equals(string.Empty))
			{
				line = lines[i].Split(',');
				medals[i] = new Medal();
				medals[i].title1 = line[0];
				medals[i].title2 = line[1];
				medals[i].image = line[2];
				medals[i].description = line[3];
			}
		}
	}
	
	/// <summary>
	/// Runs every frame: with no banner showing it takes the front of the queue, shifts the rest
	/// forward and shows it; with one showing it hides it after five real-time seconds so the next
	/// can follow.
	/// </summary>
	public virtual void  displayUnlockedMedal ()
	{	
		if(!medalUnlockBG.enabled)
		{
			if(unlockedMedals[0] > -1)
			{
				medalUnlockText.text = medals[unlockedMedals[0]].title1 + " " + medals[unlockedMedals[0]].title2 + " unlocked";
				for(int i=1 ; i<5 ; i++)
				{
					unlockedMedals[i-1] = unlockedMedals[i];
				}
				unlockedMedals[4] = -1;
				unlockedMedalTimer = Time.realtimeSinceStartup;
				medalUnlockText.enabled = true;
				medalUnlockBG.enabled = true;
			}
		}
		else
		{
			if(((Time.realtimeSinceStartup) - unlockedMedalTimer) > 5)
			{
				medalUnlockText.enabled = false;
				medalUnlockBG.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Puts the medal in the first free slot; with all five taken the medal stays unlocked but gets
	/// no banner.
	/// </summary>
	public virtual void insertUnlockMedal(int medal)
	{
		for(int i=0 ; i<5 ; i++)
		{
			if(unlockedMedals[i] == -1)
			{
				unlockedMedals[i] = medal;
				break;
			}
		}
	}
	
	/// <summary>
	/// Each frame: animate, update the banner, check medals at most once a second, then handle
	/// input or, while loading, the dots.
	/// </summary>
	public virtual void  Update ()
	{
		int i;
		if(!loading)
			updateAnimatedUI();
		displayUnlockedMedal();
		if(Time.realtimeSinceStartup - checkingTimer > 1)
		{
			checkingTimer = Time.realtimeSinceStartup;
			checkMedalQualification();
		}
		
		if(!loading)
		{
			// Escape acts like the back button.
			if(Input.GetKeyDown(KeyCode.Escape))
				loadScreen(1);
			else foreach(Touch touch in Input.touches)
			{
				// Only the first finger's new touch counts.
				if(touch.fingerId < 1 && touch.phase == TouchPhase.Began)
				{
					if(button.pixelInset.Contains(touch.position))
						loadScreen(1);
					// The upgrade menu covers the weapon buttons, and its rows overlap them.
					else if(upgradeMenu.enabled)
					{
						if(closeButton.pixelInset.Contains(touch.position))
							closeUpgradeMenu();
						for(i=0 ; i<6 ; i++)
							if(upgradeButtons[i].pixelInset.Contains(touch.position))
								upgradeStat(i);
					}
					else if(upgradeButton.enabled && upgradeButton.pixelInset.Contains(touch.position))
						openUpgradeMenu();
					else
					{
						for(i=0 ; i<weaponButton.Length ; i++)
							if(weaponButton[i].enabled && weaponButton[i].pixelInset.Contains(touch.position))
							{
								// Equips the weapon in the tapped slot, which is -1 for an empty
								// slot, then loads scene 4.
								permanentVariable.weaponManager.currentEquippedWeapon = weaponList[i];
								loadScreen(4);
							}
					}
				}
			}
		}
		else
		{
			// The fraction of the current second picks one, two or three dots, so the text cycles
			// once a second: at 12.5 s it shows loading.. with two dots.
			if(Time.realtimeSinceStartup%1 <= 0.33f)
				percentage.text = "loading.";
			else if(Time.realtimeSinceStartup%1 <= 0.66f)
				percentage.text = "loading..";
			else
				percentage.text = "loading...";
		}
	}
}
