/*
 * Runs the shop screen. Start places the GUI elements on an 800 by 480 design grid scaled to the
 * real screen, loads the save file and the medal list, and reads the equipped weapon from the
 * PermanentVariable object to pick the category, level and list to show. Update then plays the
 * opening animation through updateAnimatedUI until the last list row settles, which turns on the
 * gun or melee panel and selects the equipped weapon. Touches on tabs, scroll buttons, list rows
 * and the buy, upgrade and equip buttons go through updateWeaponList, updatePage and selectWeapon,
 * which share pageNo, selectedWeapon and weaponList. Buying, equipping, new medals and closing
 * write the save file, and equipping or closing loads another level asynchronously.
 */
using UnityEngine;
using System;

[Serializable]
public partial class ShopMenu : MonoBehaviour {

	//UI TEXTURES
	public GUITexture background;
	/// <summary>
	/// Panel that starts at zero height at the screen's vertical middle and grows to full screen
	/// height; its height reaching screenHeight ends the first phase of updateAnimatedUI.
	/// </summary>
	public GUITexture shopMenu1;
	/// <summary>
	/// Three level tabs down the left edge; they start stacked on the first tab and slide down
	/// maxTabMove2 apart, and the touched index becomes currentWeaponLevel.
	/// </summary>
	public GUITexture[] shoptab;
	/// <summary>
	/// Three category tabs that start stacked and slide right maxTabMove apart; the touched index
	/// becomes currentWeaponCategory, and they stay hidden in the melee menu.
	/// </summary>
	public GUITexture[] typetab;
	/// <summary>
	/// Five list rows for the current page; row h shows weaponList[pageNo*5+h].
	/// </summary>
	public GUITexture[] shopButton;
	/// <summary>
	/// Index 0 pages back and index 1 forward, since h*2-1 gives -1 and +1.
	/// </summary>
	public GUITexture[] scrollButton;
	public GUITexture[] gunIcon;
	public GUITexture[] controlButton;
	/// <summary>
	/// Index 0 sits behind the six-row gun panel, index 1 behind the shorter melee panel.
	/// </summary>
	public GUITexture[] weaponInfoBackground;
	
	//UI TEXTS
	public GUIText[] controlText;
	public GUIText[] typeText;
	public GUIText[] tabText;
	public GUIText[] itemName;
	public GUIText[] itemPrice;
	public GUIText percentage;
	public GUIText[] infoText;
	public GUIText[] infoValue;
	public GUITexture closeButton;
	public GUIText closeText;
	public GUIText title;
	public GUIText cash;
	public GUIText cashValue;
	
	/// <summary>
	/// Lets Start's setup run only once per instance.
	/// </summary>
	public bool firstTime = true;
	/// <summary>
	/// Final bottom edge of each row in screen pixels: row h rests at 285-69*h design px, so row 2
	/// rests at 147, scaled by screenHeight/480.
	/// </summary>
	public int[] shopButtonGap;
	/// <summary>
	/// Growth of the panel height in px per second, twice the screen height, so the panel opens in
	/// about half a second.
	/// </summary>
	public int speed1;
	public int speed2;
	public int maxTabMove;
	public int maxTabMove2;
	/// <summary>
	/// Category 0 to 2 from the type tabs; the melee list asks for category 3 instead.
	/// </summary>
	public int currentWeaponCategory;
	/// <summary>
	/// Zero-based, while getWeaponByCategory receives it plus one, the same scale as
	/// ShopWeapon.weaponLevel, which is why Start subtracts one.
	/// </summary>
	public int currentWeaponLevel;
	/// <summary>
	/// Indices into weaponManager.weapon, read five at a time per page; may be null.
	/// </summary>
	public int[] weaponList;
	
	/// <summary>
	/// Set by loadScreen; stops touch handling and shows the loading dots.
	/// </summary>
	public bool loading;
	
	public int pageNo;
	/// <summary>
	/// Row 0 to 4 on the current page, or -1 for none; the weapon is
	/// weaponList[pageNo*5+selectedWeapon].
	/// </summary>
	public int selectedWeapon;
	public int player_cash;
	/// <summary>
	/// Lines of player1.txt: index 3 holds cash, 17 the unlocked medal numbers and 19 play time in
	/// seconds; other lines are written back unchanged.
	/// </summary>
	public string[] playerData;
	/// <summary>
	/// Set by updateWeaponList; lets Update run the opening animation.
	/// </summary>
	public bool start;
	/// <summary>
	/// True when the equipped weapon is in category 3.
	/// </summary>
	public bool meleeMenu;
	
	/// <summary>
	/// Set while buyWeapon, upgradeWeapon or equipWeapon change state; each of them does nothing
	/// while it is set.
	/// </summary>
	public bool saveLock;
	
	//Medal variable
	public bool[] medalUnlocked;
	/// <summary>
	/// realtimeSinceStartup when the current medal banner appeared; the banner hides 5 s later.
	/// </summary>
	public float unlockedMedalTimer;
	/// <summary>
	/// Queue of up to five medal numbers waiting for the banner, front at index 0, -1 marking empty
	/// slots.
	/// </summary>
	public int[] unlockedMedals;
	/// <summary>
	/// Titles from Stage/medal, indexed by medal number.
	/// </summary>
	public Medal[] medals;
	
	/// <summary>
	/// Its enabled flag tells displayUnlockedMedal whether a banner is showing.
	/// </summary>
	public GUITexture medalUnlockBG;
	public GUIText medalUnlockText;
	
	//checking condition
	public int player_time_spent;
	
	//Sound Player
	public SoundPlayer soundPlayer;
	
	//check qualification interval
	public float checkingTimer;
	
	public AsyncOperation loadingOperation;
	/// <summary>
	/// Found in Start by object name; holds the weapons, equipped weapon, sound setting and session
	/// start time, and is used without null checks after Start.
	/// </summary>
	public PermanentVariable permanentVariable;
	/// <summary>
	/// realtimeSinceStartup of the last touch that was handled.
	/// </summary>
	public float keytimer;
	
	
	/// <summary>
	/// All positions are design units of an 800 by 480 screen, scaled by updateUIPosition and
	/// updateTextPosition.
	/// </summary>
	public void Start() {
		if(firstTime) {
			int h;
			firstTime = false;
			start = false;
	
			background = updateUIPosition(0,0,800,480,"Background");
			// Zero height at y 240, half of the 480 design height, so the panel can grow outward
			// from the middle.
			shopMenu1 = updateUIPosition(0,240,795,0,"shop1");
					
			title = updateTextPosition(25,425,"title");
			closeButton = updateUIPosition(645,400,147,74,"close_button");
			closeText = updateTextPosition(680,425,"close_text");
			cash = updateTextPosition(25,397,"cash");
			cashValue = updateTextPosition(110,397,"cash_value");
			
			title.enabled = false;
			cash.enabled = false;
			cashValue.enabled = false;
			
			weaponInfoBackground = new GUITexture[2];
			weaponInfoBackground[0] = updateUIPosition(385,17,253,266,"bg_shopgun2");
			weaponInfoBackground[1] = updateUIPosition(385,214,253,69,"bg_shopmelee2");
			weaponInfoBackground[0].enabled = false;
			weaponInfoBackground[1].enabled = false;
			
			typetab = new GUITexture[3];
			shoptab = new GUITexture[3];
			typeText = new GUIText[3];
			tabText = new GUIText[3];
			
			// All three tabs of each kind start on the first tab's spot and updateAnimatedUI
			// slides 1 and 2 out; the texts are placed at their final spots, e.g. typeText[2] at x
			// 40+268 = 308, and appear when their tab arrives.
			for(h = 0; h< 3; h++) {			
				typetab[h] = updateUIPosition(16,356,139,36,"typebutton"+(h+1));
				typetab[h].enabled = false;
				
				shoptab[h] = updateUIPosition(16,265,36,83,"shoptab"+(h+1));
				shoptab[h].enabled = false;
				
				typeText[h] = updateTextPosition(40+134*h,365,"type_text"+(h+1));
				typeText[h].enabled = false;
				tabText[h] = updateTextPosition(20,300-h*80,"tab_text"+(h+1));
				tabText[h].enabled = false;
			}
			
			shopButton = new GUITexture[5];	
			shopButtonGap = new int[5];
			gunIcon = new GUITexture[5];
			itemName = new GUIText[5];
			itemPrice = new GUIText[5];
			
			for(h = 0; h< 5; h++) {
				shopButtonGap[h] = (285-69*h)*Constants.screenHeight/480;
				
				// Each row starts below the screen, later rows lower: row 0 at -63, row 1 at
				// -63-89 = -152, row 2 at -63-218 = -281, row 4 at -659. Row 4 has the longest way
				// to go, so it lands last.
				shopButton[h] = updateUIPosition(60,-63-(69+20*h)*h,234,63,"shopbutton"+(h+1));
				
				gunIcon[h] = updateUIPosition(170,286-69*h,120,60,"gun_icon"+(h+1));		
				gunIcon[h].enabled = false;
				
				itemName[h] = updateTextPosition(68,318-h*69,"item_text"+(h+1));
				itemName[h].enabled = false;	
				
				itemPrice[h] = updateTextPosition(68,294-h*69,"item_price_text"+(h+1));
				itemPrice[h].enabled = false;
			}
			
			scrollButton = new GUITexture[2];
			for(h = 0; h< 2; h++) {
				scrollButton[h] = updateUIPosition(313,200-140*h,45,105,"scrollbutton"+(h+1));
				scrollButton[h].enabled = false;
			}	
						
			// Creates infoText, infoValue and the control buttons, which the menu loaders and
			// selectWeapon use.
			getAlignmentData();		
					
			percentage = updateTextPosition(790,4,"percentage");
			percentage.enabled = false;
			
			speed1 = Constants.screenHeight*2;
			speed2 = 285 *Constants.screenHeight/480;
			
			unlockedMedals = new int[5];
			for(h = 0; h < 5; h++)
				unlockedMedals[h] = -1;
			
			//Medal notification UI
			medalUnlockBG = updateUIPosition(245,452,313,28,"medal_unlocked_bg");
			medalUnlockText = updateTextPosition(250,457,"medal_unlcoked_text");
			medalUnlockBG.enabled = false;
			medalUnlockText.enabled = false;
						
			// Distance between neighbouring tabs, 134 design px across and 80 design px down.
			maxTabMove = 134*Constants.screenWidth/800;
			maxTabMove2 = 80*Constants.screenHeight/480;
			
			currentWeaponCategory = 0;
			currentWeaponLevel = 0;
			
			pageNo = 0;
			selectedWeapon = -1;
			
			// Holds medal numbers 0 to 28; loadPlayerDetails sets flags in it, so it is created
			// first.
			medalUnlocked = new bool[29];
				
			// Writes cashValue.text, so cashValue must already have been found above.
			loadPlayerDetails();
			loadMedalText();
			GameObject go = GameObject.Find("PermanentVariable");
		
			if(go) {
				permanentVariable = (PermanentVariable)go.GetComponent("PermanentVariable");
			
				// weaponLevel is one-based and currentWeaponLevel zero-based, so the tabs open on
				// the equipped weapon's category and level.
				if(permanentVariable.weaponManager.currentEquippedWeapon >= 0) {
					currentWeaponCategory = permanentVariable.weaponManager.weapon[permanentVariable.weaponManager.currentEquippedWeapon].weaponCategory;
					currentWeaponLevel = permanentVariable.weaponManager.weapon[permanentVariable.weaponManager.currentEquippedWeapon].weaponLevel - 1;
				}
			
				// updateWeaponList also sets start, so without the PermanentVariable object the
				// opening animation never begins.
				updateWeaponList();
			}
			
			soundPlayer = new SoundPlayer(audio);
			soundPlayer.setSound(permanentVariable.soundOn);
			soundPlayer.loadSound("RELOAD_SOUND","Sounds/Reload");
		}
	}
	
	/// <summary>
	/// Shows only the first two value rows plus values 6 to 9; the other labels and values stay
	/// hidden because the melee panel is only 69 design px tall.
	/// </summary>
	public void loadMeleeMenu() {
		int h;
		title.text = "Melee Weapon Shop";
		// y 263 and 217 are rows 0 and 1 of the grid that getAlignmentData lays out 46 px apart.
		infoText[1] = updateTextPosition(388,263,"info_text2");
		infoText[1].enabled = true;
		infoText[3] = updateTextPosition(388,217,"info_text4");
		infoText[3].enabled = true;
		
		
		infoValue[0].enabled = true;
		infoValue[1].enabled = true;
		for(h = 6; h < infoValue.Length; h++)
			infoValue[h].enabled = true;
		
		for(h = 0; h < controlButton.Length; h++) {
			controlButton[h].enabled = true;
			controlText[h].enabled = true;
		}
		
		weaponInfoBackground[0].enabled = false;
		weaponInfoBackground[1].enabled = true;
	}
	
	public void loadWeaponMenu() {
		int h;
		if(permanentVariable.weaponManager.currentEquippedWeapon > -1) {
			// A status above 2 is shown as slot status-2, e.g. status 4 gives "Weapon Slot 2";
			// status 2 or lower gives "Gun Shop".
			int weaponSlot = permanentVariable.weaponManager.weapon[permanentVariable.weaponManager.currentEquippedWeapon].status-2;
			if(weaponSlot > 0)
				title.text = "Weapon Slot "+weaponSlot;
			else
				title.text = "Gun Shop";
		}else
			title.text = "Gun Shop";
		for(h = 0; h < infoText.Length; h++)
			infoText[h].enabled = true;
		
		for(h = 0; h < infoValue.Length; h++)
			infoValue[h].enabled = true;
		
		for(h = 0; h < controlButton.Length; h++) {
			controlButton[h].enabled = true;
			controlText[h].enabled = true;
		}
		
		weaponInfoBackground[0].enabled = true;
		weaponInfoBackground[1].enabled = false;
	}
	
	/// <summary>
	/// Creates the info labels, values and control buttons all hidden; loadWeaponMenu or
	/// loadMeleeMenu shows them once the opening animation ends.
	/// </summary>
	public void getAlignmentData() {
		int h;
		// Six stat rows, 46 design px apart, in the order of the WeaponManager getters: ammo,
		// damage, shots, reload speed, bullet speed and weight. loadMeleeMenu moves damage and
		// reload speed into the first two rows, the only ones bg_shopmelee2 covers.
		infoText = new GUIText[6];
		for(h = 0; h < 6; h++) {
			infoText[h] = updateTextPosition(388,263-46*h,"info_text"+(h+1));
			infoText[h].enabled = false;
		}
		
		// Values 0 to 5 sit beside the six rows. Values 6 to 9 (name, category, price and level)
		// sit above the panel and show in both menus.
		infoValue = new GUIText[10];
		for(h = 0; h < 6; h++)
			infoValue[h] = updateTextPosition(520,263-46*h,"info_value"+(h+1));
		infoValue[6] = updateTextPosition(388,365,"info_value7");
		infoValue[7] = updateTextPosition(388,343,"info_value8");
		infoValue[8] = updateTextPosition(520,343,"info_value9");
		infoValue[9] = updateTextPosition(520,365,"info_value10");
		for(h = 0; h < infoValue.Length; h++)
			infoValue[h].enabled = false;
		
		// Buy, upgrade and equip, one above the other to the right of the panel, sized and
		// labelled like the close button.
		controlButton = new GUITexture[3];
		controlText = new GUIText[3];
		for(h = 0; h < 3; h++) {
			// Buttons sit 100 design px apart at y 230, 130 and 30, each label 25 px above its
			// button's bottom.
			controlButton[h] = updateUIPosition(645,230-100*h,147,74,"control_button"+(h+1));
			controlButton[h].enabled = false;
			controlText[h] = updateTextPosition(680,255-100*h,"control_text"+(h+1));
			controlText[h].enabled = false;
		}
	}
	
	/// <summary>
	/// Multiplies before dividing so integer division truncates only once; e.g. x 385 on a
	/// 1280-wide screen becomes 385*1280/800 = 616. The named object must exist and carry a
	/// GUITexture.
	/// </summary>
	public GUITexture updateUIPosition(int x, int y, int w, int h, string @object) {	
		int actuallyx = x*Constants.screenWidth/800;
		int actuallyy = y*Constants.screenHeight/480;
		int actuallyw = w*Constants.screenWidth/800;
		int actuallyh = h*Constants.screenHeight/480;
			
		GUITexture gui = (GUITexture)GameObject.Find(@object).GetComponent(typeof(GUITexture));	
		gui.pixelInset = new Rect(actuallyx,actuallyy,actuallyw,actuallyh);
		return gui;
	}
	
	/// <summary>
	/// Same scaling as updateUIPosition, applied to a GUIText's pixelOffset.
	/// </summary>
	public GUIText updateTextPosition(int x, int y, string @object) {
		int actuallyx = x*Constants.screenWidth/800;
		int actuallyy = y*Constants.screenHeight/480;
		GUIText text = (GUIText)GameObject.Find(@object).GetComponent(typeof(GUIText));	
		text.pixelOffset = new Vector2(actuallyx, actuallyy);
		return text;
	}
	
	/// <summary>
	/// Refreshes cash, medals and play time in playerData and rewrites player1.txt, keeping every
	/// other line as read.
	/// </summary>
	public void savePlayerDetails() {
		System.IO.StreamWriter stream = new System.IO.StreamWriter(Application.persistentDataPath+"/player1.txt");
		playerData[3] = ""+player_cash;
		
		//save the medal unlocked
		playerData[17] = "";
		int i;
		for(i = 0; i < medalUnlocked.Length; i++)
			if(medalUnlocked[i])
				playerData[17] = playerData[17]+i+",";
		
		//save the play time
		DateTime time = System.DateTime.Now;
		// Seconds since midnight; a negative difference means midnight passed since startTime, so
		// a day is added, e.g. start 86000 and now 400 gives 400-86000+86400 = 800.
		int totalSecond = time.Hour*3600+time.Minute*60+time.Second;
		int timeSpent = totalSecond - permanentVariable.startTime;
		if(timeSpent < 0) timeSpent += 24*3600;
		// Moves the session start so the next save adds only the time since this one.
		permanentVariable.startTime = totalSecond;
		player_time_spent += timeSpent;
		if(player_time_spent > 9999999)player_time_spent = 9999999;
		playerData[19] = ""+player_time_spent;
		
		// The last piece follows the file's last newline, so it is written without one.
		for(i = 0; i < playerData.Length-1; i++)
        	stream.WriteLine(playerData[i]);
		stream.Write(playerData[playerData.Length-1]);
        
        stream.Flush();
        stream.Close();
	}
	
	public void loadPlayerDetails() {
		var reader = System.IO.File.OpenText(Application.persistentDataPath+"/player1.txt");
   		var content = reader.ReadToEnd();
    	reader.Close();
    	
    	playerData = content.Split('\n');
    	
    	player_cash = int.Parse(playerData[3]);
		cashValue.text = ""+player_cash;
		
		//load medal
		string medalText = playerData[17];
		string[] medalData = medalText.Split(',');
			
		for(int h = 0; h<medalData.Length-1; h++){
			medalUnlocked[int.Parse(medalData[h])] = true;
		}
		
		player_time_spent = int.Parse(playerData[19]);
	}
	
	/// <summary>
	/// Uses the same midnight arithmetic as savePlayerDetails without moving startTime, adding the
	/// stored time to the current session. Medals 6 to 8 need 1, 12 and 24 hours; medals 12 to 23
	/// come in threes for categories 0 to 3 at 10, 50 and 100 percent owned. Each medal won is
	/// flagged and queued for the banner.
	/// </summary>
	public void checkMedalQualification() {
		DateTime time = System.DateTime.Now;
		int totalSecond = time.Hour*3600+time.Minute*60+time.Second;
		int timeSpent = totalSecond - permanentVariable.startTime;
		if(timeSpent < 0) timeSpent += 24*3600;
		
		// Numbers 9 to 11 match no case; medals already won are skipped, so each is queued only
		// once.
		for(int t = 6; t <= 23; t++) {
			if(!medalUnlocked[t]) {
				switch(t) {
					case 6 :
						if(player_time_spent + timeSpent >= 60*60*1) {
							medalUnlocked[t] = true;
							insertUnlockMedal(t);
						}
					break;
					case 7 :
						if(player_time_spent + timeSpent >= 60*60*12) {
							medalUnlocked[t] = true;
							insertUnlockMedal(t);
						}
					break;
					case 8 :
						if(player_time_spent + timeSpent >= 60*60*24) {
							medalUnlocked[t] = true;
							insertUnlockMedal(t);
						}
					break;
					case 12:
						if(permanentVariable.weaponManager.getOwnedWeaponPercentage(0) >=10) {
							medalUnlocked[t] = true;
							insertUnlockMedal(t);
						}
					break;
					case 13:
						if(permanentVariable.weaponManager.getOwnedWeaponPercentage(0) >=50) {
							medalUnlocked[t] = true;
							insertUnlockMedal(t);
						}
					break;
					case 14:
						if(permanentVariable.weaponManager.getOwnedWeaponPercentage(0) >=100) {
							medalUnlocked[t] = true;
							insertUnlockMedal(t);
						}
					break;
					case 15:
						if(permanentVariable.weaponManager.getOwnedWeaponPercentage(1) >=10) {
							medalUnlocked[t] = true;
							insertUnlockMedal(t);
						}
					break;
					case 16:
						if(permanentVariable.weaponManager.getOwnedWeaponPercentage(1) >=50) {
							medalUnlocked[t] = true;
							insertUnlockMedal(t);
						}
					break;
					case 17:
						if(permanentVariable.weaponManager.getOwnedWeaponPercentage(1) >=100) {
							medalUnlocked[t] = true;
							insertUnlockMedal(t);
						}
					break;
					case 18:
						if(permanentVariable.weaponManager.getOwnedWeaponPercentage(2) >=10) {
							medalUnlocked[t] = true;
							insertUnlockMedal(t);
						}
					break;
					case 19:
						if(permanentVariable.weaponManager.getOwnedWeaponPercentage(2) >=50) {
							medalUnlocked[t] = true;
							insertUnlockMedal(t);
						}
					break;
					case 20:
						if(permanentVariable.weaponManager.getOwnedWeaponPercentage(2) >=100) {
							medalUnlocked[t] = true;
							insertUnlockMedal(t);
						}
					break;
					case 21:
						if(permanentVariable.weaponManager.getOwnedWeaponPercentage(3) >=10) {
							medalUnlocked[t] = true;
							insertUnlockMedal(t);
						}
					break;
					case 22:
						if(permanentVariable.weaponManager.getOwnedWeaponPercentage(3) >=50) {
							medalUnlocked[t] = true;
							insertUnlockMedal(t);
						}
					break;
					case 23:
						if(permanentVariable.weaponManager.getOwnedWeaponPercentage(3) >=100) {
							medalUnlocked[t] = true;
							insertUnlockMedal(t);
						}
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// The menu type follows the equipped weapon, not the tabs: a category 3 weapon loads the melee
	/// list whatever currentWeaponCategory holds.
	/// </summary>
	public void updateWeaponList() {
		if(permanentVariable.weaponManager.currentEquippedWeapon >= 0 && permanentVariable.weaponManager.weapon[permanentVariable.weaponManager.currentEquippedWeapon].weaponCategory == 3)
			meleeMenu = true;
		else
			meleeMenu = false;
		if(!meleeMenu)
			weaponList = permanentVariable.weaponManager.getWeaponByCategory(currentWeaponCategory,currentWeaponLevel+1);
		else
			weaponList = permanentVariable.weaponManager.getWeaponByCategory(3,currentWeaponLevel+1);
		// Returns to the first page; once the animation is done, later calls with start set leave
		// everything in place.
		pageNo = 0;
		start = true;
	}
	
	/// <summary>
	/// Moves by step pages only if the result lies between 0 and the last page, then refills the
	/// five rows; step 0 only refreshes. With 12 weapons lastPage is (12-1)/5 = 2, holding 5, 5 and
	/// 2 rows; an empty list gives (0-1)/5 = 0.
	/// </summary>
	public void updatePage(int step) {
		int h;
		int index;
		int lastPage = 0;
		if(weaponList != null)
			lastPage = (weaponList.Length-1)/5;
		if(step != 0 && pageNo+step >= 0 && pageNo+step <= lastPage) {
			pageNo += step;
			// selectedWeapon counts from the top of the page, so it would now point at another
			// weapon than the one shown.
			selectedWeapon = -1;
			selectWeapon();
		}
		
		for(h = 0; h < 5; h++) {
			index = pageNo*5 + h;
			if(weaponList != null && index < weaponList.Length) {
				itemName[h].text = permanentVariable.weaponManager.weapon[weaponList[index]].weaponName;
				// Status 1 shows the price; any other status shows Owned.
				if(permanentVariable.weaponManager.weapon[weaponList[index]].status == 1)
					itemPrice[h].text = permanentVariable.weaponManager.weapon[weaponList[index]].weaponPrice+"cr";
				else
					itemPrice[h].text = "Owned";
				itemName[h].enabled = true;
				itemPrice[h].enabled = true;
				gunIcon[h].enabled = true;
			}else {
				itemName[h].enabled = false;
				itemPrice[h].enabled = false;
				gunIcon[h].enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Selects the equipped weapon if it is in the list; otherwise the selection stays -1 and
	/// selectWeapon clears the panel.
	/// </summary>
	public void selectSlotWeaponInList() {
		selectedWeapon = -1;
		if(weaponList != null)
			for(int h = 0; h < weaponList.Length; h++)
				if(weaponList[h] == permanentVariable.weaponManager.currentEquippedWeapon) {
					// Turns to the page holding it first, since a page change clears the selection.
					updatePage(h/5-pageNo);
					// Its row on that page, e.g. list position 7 is row 2 of page 1.
					selectedWeapon = h%5;
				}
		selectWeapon();
	}
	
	/// <summary>
	/// Fills the panel for the selected weapon and enables only the actions its status allows; with
	/// no valid selection it blanks every value and disables all three buttons.
	/// </summary>
	public void selectWeapon() {
		int h;
		int index = pageNo*5 + selectedWeapon;
		if(selectedWeapon > -1 && weaponList != null && index < weaponList.Length) {
			int weapon = weaponList[index];
			ShopWeapon shopWeapon = permanentVariable.weaponManager.weapon[weapon];
			if(!meleeMenu) {
				infoValue[0].text = ""+permanentVariable.weaponManager.getMaxAmmo(weapon);
				infoValue[1].text = ""+permanentVariable.weaponManager.getDamage(weapon);
				infoValue[2].text = ""+permanentVariable.weaponManager.getShots(weapon);
				infoValue[3].text = ""+permanentVariable.weaponManager.getReloadSpeed(weapon);
				infoValue[4].text = ""+permanentVariable.weaponManager.getBulletSpeed(weapon);
				infoValue[5].text = ""+permanentVariable.weaponManager.getWeight(weapon);
			}else {
				// The rows loadMeleeMenu gave to damage and reload speed.
				infoValue[0].text = ""+permanentVariable.weaponManager.getDamage(weapon);
				infoValue[1].text = ""+permanentVariable.weaponManager.getReloadSpeed(weapon);
			}
			infoValue[6].text = shopWeapon.weaponName;
			infoValue[7].text = shopWeapon.weaponCategoryText;
			infoValue[8].text = shopWeapon.weaponPrice+"cr";
			infoValue[9].text = "LV: "+shopWeapon.weaponLvl;
			
			// The same status checks as buyWeapon, upgradeWeapon and equipWeapon.
			controlButton[0].enabled = shopWeapon.status == 1;
			// Upgrading stops at level 10.
			controlButton[1].enabled = shopWeapon.status > 1 && shopWeapon.weaponLvl < 10;
			// Only status 2 weapons can be equipped, and only while some weapon is equipped to
			// swap with.
			controlButton[2].enabled = shopWeapon.status == 2 && permanentVariable.weaponManager.currentEquippedWeapon >= 0;
		}else {
			for(h = 0; h < infoValue.Length; h++)
				infoValue[h].text = "";
			for(h = 0; h < controlButton.Length; h++)
				controlButton[h].enabled = false;
		}
		// Each label follows its button.
		for(h = 0; h < controlButton.Length; h++)
			controlText[h].enabled = controlButton[h].enabled;
	}
	
	/// <summary>
	/// Two phases stepped by Time.deltaTime: while shopMenu1 is shorter than the screen it grows
	/// from the middle; after that the tabs slide out and the rows rise. Each element snaps to its
	/// target on arrival and shows its text there.
	/// </summary>
	public void updateAnimatedUI() {
		int h;
		int moveY;
		float height;
		
		if(shopMenu1.pixelInset.height < Constants.screenHeight) {
			moveY = (int)shopMenu1.pixelInset.top;
			height = shopMenu1.pixelInset.height;
			
			// Moving the bottom down by half the growth keeps the panel centred; at 60 fps on a
			// 480-high screen speed1 is 960, so it grows 16 px and drops 8 px per frame.
			moveY = (int)(moveY - speed1*Time.deltaTime/2);
			height += speed1*Time.deltaTime;
			
			if(height >= Constants.screenHeight) {
				moveY = 0;
				height = Constants.screenHeight;
				
				for(h = 0; h < 3; h++) {
					if(!meleeMenu)
						typetab[h].enabled = true;
					shoptab[h].enabled = true;
				}
				
				if(!meleeMenu)
					typeText[0].enabled = true;
				tabText[0].enabled = true;
				
				for(h = 0; h < 2; h++)
					scrollButton[h].enabled = true;
			}
			shopMenu1.pixelInset = new Rect(shopMenu1.pixelInset.left,moveY,shopMenu1.pixelInset.width,height);
		}else {
			int targetMove;
			int initialMove;
			
			if(!meleeMenu) {
				for(h = 1; h < 3; h ++) {
					// Tab h aims maxTabMove*h right of tab 0 at maxTabMove*2 px per second, so tab
					// 1 arrives after about half a second and tab 2 after about one.
					targetMove = (int)(typetab[0].pixelInset.left+maxTabMove*h);
					initialMove = (int)typetab[h].pixelInset.left;
					if(initialMove < targetMove) {
						initialMove = (int)(initialMove + maxTabMove*2*Time.deltaTime);
						if(initialMove >= targetMove) {
							initialMove = targetMove;
							typeText[h].enabled = true;
						}
						typetab[h].pixelInset = new Rect(initialMove,typetab[h].pixelInset.top,typetab[h].pixelInset.width,typetab[h].pixelInset.height);
					}
				}
			}
			
			for(h = 1; h < 3; h ++) {
				targetMove = (int)(shoptab[0].pixelInset.top-maxTabMove2*h);
				moveY = (int)shoptab[h].pixelInset.top;
				if(moveY > targetMove) {
					moveY = (int)(moveY - maxTabMove2*2*Time.deltaTime);
					if(moveY <= targetMove) {
						moveY = targetMove;
						tabText[h].enabled = true;
					}
					shoptab[h].pixelInset = new Rect(shoptab[h].pixelInset.left,moveY,shoptab[h].pixelInset.width,shoptab[h].pixelInset.height);
				}
			}
			
			for(h = 0; h < 5; h++) {
				moveY = (int)shopButton[h].pixelInset.top;
				if(moveY < shopButtonGap[h]) {
					moveY = (int)(moveY + speed2*2*Time.deltaTime);
					if(moveY >= shopButtonGap[h]) {
						moveY = shopButtonGap[h];
						itemName[h].enabled = true;
						itemPrice[h].enabled = true;
						// Row 4 lands last, so its arrival ends the opening: title and cash
						// appear, the panel for the current menu loads, the list fills and the
						// equipped weapon is selected.
						if(h == 4) {
							title.enabled = true;
							cash.enabled = true;
							cashValue.enabled = true;
							if(!meleeMenu)
								loadWeaponMenu();
							else
								loadMeleeMenu();
							updatePage(0);
							selectSlotWeaponInList();
							soundPlayer.play("RELOAD_SOUND",false);
						}
					}	
					shopButton[h].pixelInset = new Rect(shopButton[h].pixelInset.left,moveY,shopButton[h].pixelInset.width,shopButton[h].pixelInset.height);
				}
			}
		}
	}
	
	/// <summary>
	/// Shows the loading text and loads level screen asynchronously, while loading stops touch
	/// handling; setting the background's z changes its drawing order among GUI elements.
	/// </summary>
	public void loadScreen(int screen) {
		loading = true;
		percentage.enabled = true;
		Vector3 cameraposition = background.transform.position;
		cameraposition.z = 2;
		background.transform.position = cameraposition;
		loadingOperation = Application.LoadLevelAsync (screen);
	}
	
	/// <summary>
	/// Buys a status 1 weapon the player can afford: cash drops by the price, status becomes 2, and
	/// player data and weapons are saved before medals are rechecked, since owned percentages may
	/// have crossed a threshold.
	/// </summary>
	public void buyWeapon() {
		if(!saveLock) {
			int index = pageNo*5 + selectedWeapon;
			if(weaponList != null && index < weaponList.Length)
				if(permanentVariable.weaponManager.weapon[weaponList[index]].status == 1)
					if(player_cash >= permanentVariable.weaponManager.weapon[weaponList[index]].weaponPrice) {
						saveLock = true;
						player_cash -= permanentVariable.weaponManager.weapon[weaponList[index]].weaponPrice;
						cashValue.text = ""+player_cash;
						permanentVariable.weaponManager.weapon[weaponList[index]].status = 2;
						selectWeapon();
						savePlayerDetails();
						permanentVariable.saveWeapons();
						saveLock = false;
						checkMedalQualification();
					}
		}
	}
	
	public void upgradeWeapon() {
		if(!saveLock) {
			int index = pageNo*5 + selectedWeapon;
			if(weaponList != null && index < weaponList.Length)
				if(permanentVariable.weaponManager.weapon[weaponList[index]].status > 1)
					if(permanentVariable.weaponManager.weapon[weaponList[index]].weaponLvl < 10) {
						// Cost grows by baseUpgradeCost*levelCostMultiplier per current level,
						// truncated each step: base 100, multiplier 0.5 at level 2 gives 100+50+50
						// = 200.
						int upgradeCost = permanentVariable.weaponManager.weapon[weaponList[index]].baseUpgradeCost;
						for(int i = 0; i < permanentVariable.weaponManager.weapon[weaponList[index]].weaponLvl; i++)
							upgradeCost = (int)(upgradeCost + permanentVariable.weaponManager.weapon[weaponList[index]].baseUpgradeCost * permanentVariable.weaponManager.weapon[weaponList[index]].levelCostMultiplier);
						if(player_cash >= upgradeCost) {
							saveLock = true;
							player_cash -= upgradeCost;
							cashValue.text = ""+player_cash;
							permanentVariable.weaponManager.weapon[weaponList[index]].weaponLvl = permanentVariable.weaponManager.weapon[weaponList[index]].weaponLvl + 1;
							selectWeapon();
							saveLock = false;
							infoValue[9].text = "LV: "+permanentVariable.weaponManager.weapon[weaponList[index]].weaponLvl;
						}
					}
		}
	}
	
	public void equipWeapon() {
		if(!saveLock) {
			int index = pageNo*5 + selectedWeapon;
			if(weaponList != null && index < weaponList.Length)
				if(permanentVariable.weaponManager.weapon[weaponList[index]].status == 2)
					if(permanentVariable.weaponManager.currentEquippedWeapon >= 0 && permanentVariable.weaponManager.currentEquippedWeapon != weaponList[index]) {
						//update weapon
						saveLock = true;
						// The chosen weapon takes over the equipped one's status, and with it the
						// slot number, while the old weapon drops to status 2.
						permanentVariable.weaponManager.weapon[weaponList[index]].status = permanentVariable.weaponManager.weapon[permanentVariable.weaponManager.currentEquippedWeapon].status;
						permanentVariable.weaponManager.weapon[permanentVariable.weaponManager.currentEquippedWeapon].status = 2;
						permanentVariable.weaponManager.currentEquippedWeapon = weaponList[index];
						
						selectWeapon();
				
						savePlayerDetails();		
						permanentVariable.saveWeapons();
						saveLock = false;
						
						// Saves first, since the level load leaves this screen.
						loadScreen(3);
					}
		}
	}
	
	/// <summary>
	/// Each line of Stage/medal reads title1,title2,image,description; the piece after the final
	/// newline is skipped, and blank lines leave a null entry.
	/// </summary>
	public void loadMedalText() {
		TextAsset medalFile = (TextAsset)Resources.Load("Stage/medal", typeof(TextAsset));
		var reader = new System.IO.StringReader(medalFile.text);
   		var content = reader.ReadToEnd();
    	reader.Close();
    	
    	string[] medalLine = content.Split('\n');
    	
    	string[] medalData = null;
    	
    	medals = new Medal[medalLine.Length-1];
    	
		for(int i = 0; i < medalLine.Length-1; i++){
			if(!medalLine[i].Trim().Equals(String.Empty)) {
				medalData = medalLine[i].Split(',');
				medals[i] = new Medal();
				medals[i].title1 = medalData[0];
				medals[i].title2 = medalData[1];
				medals[i].image = medalData[2];
				medals[i].description = medalData[3];
			}
		}
	}
	
	/// <summary>
	/// Called every frame: with no banner up it takes the queue's front, shifts the rest forward
	/// and shows it; a banner hides after 5 s of real time, and the next shows on a later frame.
	/// </summary>
	public void displayUnlockedMedal() {
		if(!medalUnlockBG.enabled) {
			if(unlockedMedals[0] > -1) {
				medalUnlockText.text = medals[unlockedMedals[0]].title1+" "+medals[unlockedMedals[0]].title2+" unlocked";
				for(int h = 1; h < 5; h++)
					unlockedMedals[h-1] = unlockedMedals[h];
				unlockedMedals[4] = -1;
				unlockedMedalTimer = Time.realtimeSinceStartup;
				medalUnlockText.enabled = true;
				medalUnlockBG.enabled = true;
			}
		}else {
			if(Time.realtimeSinceStartup - unlockedMedalTimer > 5) {
				medalUnlockText.enabled = false;
				medalUnlockBG.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Takes the first free slot; with all five full the medal gets no banner, though medalUnlocked
	/// stays set.
	/// </summary>
	public void insertUnlockMedal(int medal) {
		for(int i = 0; i < 5; i++)
			if(unlockedMedals[i] == -1) {
			unlockedMedals[i] = medal;
			break;
		}
	}
	
	public void Update() {
		int h;
		if(start)
			updateAnimatedUI();
		
		displayUnlockedMedal();
		// Medal checks run about once per second of real time.
		if(Time.realtimeSinceStartup - checkingTimer > 1) {
			checkingTimer = Time.realtimeSinceStartup;
			// Counts the unlocked medals before and after the check, so a medal won here is
			// saved at once.
			int unlocked = 0;
			for(h = 0; h < medalUnlocked.Length; h++)
				if(medalUnlocked[h])
					unlocked++;
			checkMedalQualification();
			for(h = 0; h < medalUnlocked.Length; h++)
				if(medalUnlocked[h])
					unlocked--;
			if(unlocked < 0)
				savePlayerDetails();
		}
		
		if(!loading) {
			bool close = Input.GetKeyDown(KeyCode.Escape);
			foreach(Touch touch in Input.touches) {
				// Only the first finger's new touch counts, and a touch within 0.2 s of the last
				// one handled is taken for the same one.
				if(touch.fingerId < 1 && touch.phase == TouchPhase.Began && Time.realtimeSinceStartup - keytimer > 0.2f) {
					keytimer = Time.realtimeSinceStartup;
					int tab = -1;
					// A touched category or level tab changes that choice; the list is rebuilt
					// from page 0 and the equipped weapon reselected if the new list holds it.
					for(h = 0; h < 3; h++) {
						if(typetab[h].enabled && typetab[h].pixelInset.Contains(touch.position)) {
							currentWeaponCategory = h;
							tab = h;
						}
						if(shoptab[h].enabled && shoptab[h].pixelInset.Contains(touch.position)) {
							currentWeaponLevel = h;
							tab = h;
						}
					}
					if(tab > -1) {
						updateWeaponList();
						updatePage(0);
						selectSlotWeaponInList();
					}
					
					for(h = 0; h < 2; h++)
						if(scrollButton[h].enabled && scrollButton[h].pixelInset.Contains(touch.position))
							updatePage(h*2-1);
					
					// Rows are tested even while hidden, but a row past the list end is ignored.
					for(h = 0; h < 5; h++)
						if(shopButton[h].pixelInset.Contains(touch.position) && weaponList != null && pageNo*5+h < weaponList.Length) {
							selectedWeapon = h;
							selectWeapon();
						}
					
					if(controlButton[0].enabled && controlButton[0].pixelInset.Contains(touch.position)) {
						buyWeapon();
						// Shows "Owned" in the list.
						updatePage(0);
					}else if(controlButton[1].enabled && controlButton[1].pixelInset.Contains(touch.position))
						upgradeWeapon();
					else if(controlButton[2].enabled && controlButton[2].pixelInset.Contains(touch.position))
						equipWeapon();
					
					if(closeButton.pixelInset.Contains(touch.position))
						close = true;
				}
			}
			// Escape or the close button saves player data and weapons, then loads level 3.
			if(close) {
				savePlayerDetails();
				permanentVariable.saveWeapons();
				loadScreen(3);
			}
		}else {
			// The fractional part of real time adds one dot per third of a second.
			if(Time.realtimeSinceStartup%1 <= 0.33f)
				percentage.text = "loading.";
			else if(Time.realtimeSinceStartup%1 <= 0.66f)
				percentage.text = "loading..";
			else
				percentage.text = "loading...";
		}
	}
	
}
	

/// <summary>
/// Data for one shop weapon in weaponManager.weapon. Here status 1 means for sale, 2 owned, and the
/// equipped weapon's status minus 2 is shown as its slot.
/// </summary>
[Serializable]
public class ShopWeapon {
	
	public int id;
	public int status;
	public string weaponName;
	public string weaponNick;
	/// <summary>
	/// Shown as the category line of the info panel.
	/// </summary>
	public string weaponCategoryText;
	public int weaponCategory;
	/// <summary>
	/// One-based level tier that the level tabs filter on.
	/// </summary>
	public int weaponLevel;
	public int weaponPrice;
	public int weaponType;
	public string prefab;
	public string particle;
	public string sound;
	public string weaponBigIcon;
	public int ammoPrice;
	public int maxAmmo;
	public int damage;
	public int shots;
	public float reloadSpeed;
	public int bulletSpeed;
	public float lifeTime;
	public int weight;
	/// <summary>
	/// Upgrade level, shown as "LV:" and capped at 10 by upgradeWeapon.
	/// </summary>
	public int weaponLvl;
	public int baseUpgradeCost;
	/// <summary>
	/// Share of baseUpgradeCost added to the upgrade cost for each level already gained.
	/// </summary>
	public float levelCostMultiplier;
	public float[,] upgrade;
}

/// <summary>
/// Plain serializable record; nothing in ShopMenu reads it.
/// </summary>
[Serializable]
public class StageEnemy {
	public int level;
	public int rewardcr;
	public int rewardxp;
	public int bestTime;
	public int[] unlock;
	public int wave;
	public string[] enemyType;
}

/// <summary>
/// Plain serializable record; nothing in ShopMenu reads it.
/// </summary>
[Serializable]
public class EnemyData {
	public int id;
	public string name;
	public string prefab;
	public int health;
	public int moveSpeed;
	public int attackSpeed;
	public int damage;
	public float stun;
	public int givecr;
	public int givexp;
}
