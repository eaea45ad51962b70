/*
 * Runs a touch-screen supply menu over the stage. Initialize finds each GUI element in the scene
 * by name and places it from an 800x480 layout scaled to the real screen. While Control.supplyMenu
 * is set, Update animates the panels in frame by frame and handles touches. Once the left panel
 * reaches full height, the stats, prices and buttons appear, and cash can be spent to restore
 * health or refill the three guns' ammo. Prices and displayed values are recomputed from Control
 * and the weapon manager after every purchase. Releasing the back button hides everything and
 * resumes the stage.
 */
using UnityEngine;

[System.Serializable]
public partial class SupplyMenu : MonoBehaviour
{
	/// <summary>
	/// Only the first Initialize call looks up and lays out every element; later calls only
	/// collapse the three sliding panels again and refresh the hero's details.
	/// </summary>
	public bool firstTime = true;
	
	public GUITexture background;
	public GUITexture equipMenu1;
	public GUITexture equipMenu2;
	public GUITexture equipText;
	public int speed1;
	public int speed2;
	
	public int equipTextMaxHeight;
	
	public GUITexture button;
	
	public GUIText[] infoText;
	public GUIText[] infoValue;
	
	public GUITexture[] gunIcon;
	
	public GUIText recoverText;
	public GUITexture recoverButton;
	
	public GUITexture[] weaponButton;
	public GUIText[] weaponText;
	
	public GUIText backText;
	
	public int menuIndex;
	
	public GUIText percentage;
	
	public GUIText playerName;
	public GUITexture upgradeMenu;
	public GUIText armorUpgradetext;
	public GUITexture closeButton;
	public GUIText closeText;
	
	public GUIText[] addedValueText;
	public GUIText[] apText;
	public GUIText[] upgradeTexts;
	public GUIText[] priceText;
	public int[] prices;
	public GUITexture[] upgradeButtons;
	
	public bool loading;
	public AsyncOperation loadingOperation;
	
	public SoundPlayer soundPlayer;
	
	public int[,] textPos;
	public int[,] valuePos;
	
	public int[] tempAPSlot;
	public int[] tempAddedValue;
	
	public int[] weaponList;
	
	public PermanentVariable permanentVariable;

	public virtual void Initialize ()
	{
		if (firstTime)
		{
			firstTime = false;	
			
			background = updateUIPosition(0, 0, 800, 480, "Background");
			
			// These are the animation start positions: equipMenu1 has zero height at the vertical
			// middle, equipMenu2 sits one full screen below the bottom, and the text image starts
			// at the top edge. updateAnimatedUI moves each one in from here.
			equipMenu1 = updateUIPosition(0, 240, 645, 0, "equip1");
			equipMenu2 = updateUIPosition(648, -480, 152, 480, "equip2");
			equipText = updateUIPosition(740, 480, 50, 150, "supply_text");
			
			// Must run before disableAllUI, because that method and enableAllUI loop over the
			// arrays allocated here.
			getAlignmentData();
			
			
			
			gunIcon = new GUITexture[4];
			gunIcon[0] = updateUIPosition(370, 315, 120, 60, "gun1");
			gunIcon[1] = updateUIPosition(370, 240, 120, 60, "gun2");
			gunIcon[2] = updateUIPosition(370, 166, 120, 60, "gun3");
			gunIcon[3] = updateUIPosition(370, 28, 120, 60, "melee");
			
			recoverButton = updateUIPosition(20, 270, 188, 36, "recoverbutton");
			recoverText = updateTextPosition(40, 280, "recover_text");
			
			upgradeMenu = updateUIPosition(107, 31, 586, 419, "upgrade_menu");
			playerName = updateTextPosition(18, 443, "player_name");
			armorUpgradetext = updateTextPosition(135, 403, "armor_upgrade_text");
			
			addedValueText = new GUIText[6];
			apText = new GUIText[6];
			tempAPSlot = new int[6];
			tempAddedValue = new int[6];
			upgradeTexts = new GUIText[6];
			upgradeButtons = new GUITexture[6];
			
			// Rows step 50 units down from y 340, and every row after the first drops 20 more, so
			// the texts sit at 340, 270, 220, 170 and so on. Buttons sit 10 units below their
			// texts.
			for (var x = 0; x < 6; x++)
			{
				int gap;
				if (x == 0)
					gap = 0;
				else
					gap = 20;
				
				addedValueText[x] = updateTextPosition(415, 340 - gap - 50 * x, "added_value" + (x+1));
				apText[x]= updateTextPosition(680, 340 - gap - 50 * x, "ap_text" + (x+1));
				upgradeTexts[x] = updateTextPosition(510, 340 - gap - 50 * x, "upgrade_text" + (x+1));
				upgradeButtons[x] = updateUIPosition(480, 330 - gap - 50 * x, 139, 36, "upgradebutton" + (x+1));
			}
			
			// Both values are pixels per second. The left panel grows from 0 to full height at
			// twice the screen height per second, which takes about half a second. The right panel
			// rises one screen height at one screen height per second, which takes about one
			// second.
			speed1 = Constants.screenHeight * 2;
			speed2 = Constants.screenHeight;
			
			// This is the lowest top the text image eases down to. For example, it is 200 on a
			// 480-high screen and 300 on a 720-high screen.
			equipTextMaxHeight = 200 * Constants.screenHeight/480;
			
			button = updateUIPosition(653, 0, 147, 74, "button");
			backText = updateTextPosition(683, 20, "back_text");
			
			closeButton = updateUIPosition(545, 378, 147, 74, "button2");
			closeText = updateTextPosition(570, 400, "close_text");
			
			percentage = updateTextPosition(790, 4, "percentage");
			// The percentage text stays hidden until loadScreen enables it.
			percentage.enabled = false;
			
			// Everything is hidden first. resetMenu then shows only the frame, and enableAllUI
			// shows the rest once the opening animation finishes.
			disableAllUI();
			loadPlayerDetails();
			
			//sound	
			var permanent = GameObject.Find("PermanentVariable");
			if (permanent != null)
				permanentVariable = (PermanentVariable) permanent.GetComponent("PermanentVariable");
			
			soundPlayer = new SoundPlayer(this.audio);
			soundPlayer.setSound(permanentVariable == null || permanentVariable.soundOn);
			soundPlayer.loadSound("RELOAD_SOUND", "Sounds/Reload");
			
		}
		else
		{
			resetAnimatedUI();
			// Health, lives and cash have changed since the last opening.
			loadPlayerDetails();
		}
		
		// These run on every opening, because ammo, health and cash change between visits.
		updateWeaponList();
		resetMenu();
	}
	
	/// <summary>
	/// Hides every element, including the upgrade menu, its armor text and the six upgrade rows.
	/// enableAllUI never turns any of these back on.
	/// </summary>
	public virtual void disableAllUI ()
	{
		var x = 0;
		
		background.enabled = false;
		equipMenu1.enabled = false;
		equipMenu2.enabled = false;
		equipText.enabled = false;
		recoverButton.enabled = false;
		recoverText.enabled = false;
		playerName.enabled = false;
		upgradeMenu.enabled = false;
		armorUpgradetext.enabled = false;
		
		for (x = 0; x < 4; x++)
			gunIcon[x].enabled = false;
		for (x = 0; x < infoText.Length; x++)
			infoText[x].enabled = false;
		for (x = 0; x < infoValue.Length; x++)
			infoValue[x].enabled = false;
		for (x = 0; x < weaponText.Length; x++)
			weaponText[x].enabled = false;
		for (x = 0; x < weaponButton.Length; x++)
			weaponButton[x].enabled = false;
		for (x = 0; x < priceText.Length; x++)
			priceText[x].enabled = false;
		
		for (x = 0; x < 6; x++)
		{
			addedValueText[x].enabled = false;
			apText[x].enabled = false;
			upgradeTexts[x].enabled = false;
			upgradeButtons[x].enabled = false;
		}
		backText.enabled = false;
		button.enabled = false;
	}
	
	/// <summary>
	/// Restores the exact start rects from the first-time layout. updateAnimatedUI stops moving
	/// each panel once it reaches its end position, so the opening animation would not replay
	/// without this.
	/// </summary>
	public virtual void resetAnimatedUI ()
	{
		equipMenu1 = updateUIPosition(0, 240, 645, 0, "equip1");
		equipMenu2 = updateUIPosition(648, -480, 152, 480, "equip2");
		equipText = updateUIPosition(740, 480, 50, 150, "supply_text");	
	}
	
	/// <summary>
	/// Shows only the background, both panels, the text image and the back button. The back button
	/// responds at once, while the recover and refill buttons wait for enableAllUI.
	/// </summary>
	public virtual void resetMenu ()
	{
		background.enabled = true;
		equipMenu1.enabled = true;
		equipMenu2.enabled = true;
		equipText.enabled = true;
		backText.enabled = true;
		button.enabled = true;	
	}
	
	/// <summary>
	/// updateAnimatedUI calls this once, when the left panel reaches full height. It leaves the
	/// frame elements that resetMenu already showed untouched.
	/// </summary>
	public virtual void enableAllUI ()
	{
		var x = 0;
		recoverButton.enabled = true;
		recoverText.enabled = true;
		playerName.enabled = true;
		
		for (x = 0; x < 4; x++)
			gunIcon[x].enabled = true;
		for (x = 0; x < infoText.Length; x++)
			infoText[x].enabled = true;
		for (x = 0; x < infoValue.Length; x++)
			infoValue[x].enabled = true;
		for (x = 0; x < weaponText.Length; x++)
			weaponText[x].enabled = true;
		for (x = 0; x < weaponButton.Length; x++)
			weaponButton[x].enabled = true;
		for (x = 0; x < priceText.Length; x++)
			priceText[x].enabled = true;
	}
	
	/// <summary>
	/// Each row of infoTextCoor, infoValueCoor, weaponTextCoor and priceTextCoor is an x,y position
	/// in 800x480 layout units, and weaponButtonCoor rows are x,y,w,h. Row i drives the scene object
	/// with suffix i+1, so row 0 of infoTextCoor maps to "info_text1".
	/// Array sizes come from the tables, so a new row needs a matching scene object.
	/// </summary>
	public virtual void getAlignmentData ()
	{
		var x = 0;
		var infoTextCoor = new int[][]{
			new int[]{20, 420},
			new int[]{120, 420},
			new int[]{350, 420},
			new int[]{350, 440},
			new int[]{25, 380},
			new int[]{22, 307},
			new int[]{22, 238},
			new int[]{22, 187},
			new int[]{22, 139},
			new int[]{22, 90},
			new int[]{22, 40},
			new int[]{260, 380},
			new int[]{266, 348},
			new int[]{266, 273},
			new int[]{266, 199},
			new int[]{260, 93},
			new int[]{266, 61},
			};
		// The row meanings follow from loadPlayerDetails and updateWeaponList. Row 0 is the level,
		// 1 experience progress, 2 AP, 3 cash, 4 health and 5 lives. Rows 6 to 9 are defence,
		// movement, supply seconds and bonus, and rows 10 to 12 are the three guns' ammo.
		var infoValueCoor = new int[][]{
			new int[]{75, 420},
			new int[]{150, 420},
			new int[]{480, 420},
			new int[]{440, 440},
			new int[]{245, 307},
			new int[]{245, 238},
			new int[]{245, 187},
			new int[]{245, 139},
			new int[]{245, 90},
			new int[]{245, 40},
			new int[]{290, 322},
			new int[]{290, 247},
			new int[]{290, 173},
			};
		var weaponButtonCoor = new int[][]{
			new int[]{492,324,139,36},
			new int[]{492,249,139,36},
			new int[]{492,175,139,36},
			};
		
		var weaponTextCoor = new int[][]{
			new int[]{528,334},
			new int[]{528,259},
			new int[]{528,185},
			};
		// Row 0 sits under the recover button and rows 1 to 3 line up with the three weapon
		// buttons. Because prices is sized from this table, prices[0] holds the health price and
		// prices[1..3] the gun prices.
		var priceTextCoor = new int[][]{
			new int[]{25,258},
			new int[]{500,312},
			new int[]{500,237},
			new int[]{500,163},
			};
		
		textPos = new int[infoTextCoor.Length,2];
		valuePos = new int[infoValueCoor.Length,2];
		
		infoText = new GUIText[infoTextCoor.Length];
		infoValue = new GUIText[infoValueCoor.Length];
		weaponText = new GUIText[weaponTextCoor.Length];
		weaponButton = new GUITexture[weaponButtonCoor.Length];
		priceText = new GUIText[priceTextCoor.Length];
		prices = new int[priceTextCoor.Length];
		
		// Each element is hidden right after it is placed, so it stays unseen until enableAllUI
		// runs.
		for (x = 0; x < infoText.Length; x++)
		{
			textPos[x,0] = infoTextCoor[x][0];
			textPos[x,1] = infoTextCoor[x][1];
			
			infoText[x] = updateTextPosition(infoTextCoor[x][0], infoTextCoor[x][1], "info_text" + (x+1));
			infoText[x].enabled = false;
		}
		for (x = 0; x < infoValue.Length; x++)
		{
			valuePos[x,0] = infoValueCoor[x][0];
			valuePos[x,1] = infoValueCoor[x][1];
		
			infoValue[x] = updateTextPosition(infoValueCoor[x][0], infoValueCoor[x][1], "info_value" + (x+1));
			infoValue[x].enabled = false;
		}
		for (x = 0; x < weaponText.Length; x++)
		{
			weaponText[x] = updateTextPosition(weaponTextCoor[x][0], weaponTextCoor[x][1], "weaponbutton_text" + (x+1));
			weaponText[x].enabled = false;
		}
		for (x = 0; x < weaponButton.Length; x++)
		{
			weaponButton[x] = updateUIPosition(weaponButtonCoor[x][0], weaponButtonCoor[x][1], weaponButtonCoor[x][2], weaponButtonCoor[x][3], "weaponbutton" + (x+1));
			weaponButton[x].enabled = false;
		}
		for (x = 0; x < priceText.Length; x++)
		{
			priceText[x] = updateTextPosition(priceTextCoor[x][0], priceTextCoor[x][1], "price_text" + (x+1));	
			priceText[x].enabled = false;
		}
		
	}
	
	
	/// <summary>
	/// Converts layout units to screen pixels with integer math, multiplying before dividing. For
	/// example, x 370 on a 1280-wide screen gives 370*1280/800 = 592. The named scene object must
	/// exist and carry a GUITexture, and touches are tested directly against the resulting
	/// pixelInset.
	/// </summary>
	public virtual GUITexture updateUIPosition (int x, int y, int w, int h, string  @object)
	{
		var screenX = x * Constants.screenWidth/800;
		var screenY = y * Constants.screenHeight/480;
		
		var screenW = w * Constants.screenWidth/800;
		var screenH = h * Constants.screenHeight/480;
		var texture = (GUITexture) GameObject.Find(@object).GetComponent(typeof(GUITexture));
		texture.pixelInset = new Rect(screenX, screenY, screenW, screenH);
		
		return texture;
	}
	
	/// <summary>
	/// Applies the same scaling as updateUIPosition but only sets the text's pixel offset, with no
	/// size.
	/// </summary>
	public virtual GUIText updateTextPosition (int x, int y, string @object)
	{
		var screenX = x * Constants.screenWidth/800;
		var screenY = y * Constants.screenHeight/480;
		
		var text = (GUIText) GameObject.Find(@object).GetComponent(typeof(GUIText));
		text.pixelOffset = new Vector2(screenX, screenY);
		
		return text;
	}
	
	public virtual void updateAnimatedUI ()
	{
		
		var y = 0;
		var height = 0.0f;
		
		var minus = 0;

		// Each frame the height grows by speed1*deltaTime and the bottom drops by half of that, so
		// the panel opens outward from the screen's middle. On a 480-high screen at 30 fps, that
		// is about 32 pixels taller and 16 lower per frame.
		if (!(equipMenu1.pixelInset.height >= Constants.screenHeight))
		{
			y = (int)equipMenu1.pixelInset.top;
			height = equipMenu1.pixelInset.height;
			
			y = (int)(y - (speed1 * Time.deltaTime)/2);
			height = height + (speed1 * Time.deltaTime);
			
			// The panel snaps to exactly full screen, then the UI is shown and the sound plays.
			// The outer test then fails on later frames, so this branch fires only once per
			// opening.
			if (height >= Constants.screenHeight)
			{
				y = 0;
				height = Constants.screenHeight;
				enableAllUI();
				soundPlayer.play("RELOAD_SOUND", false);
			}
			
			equipMenu1.pixelInset = new Rect(equipMenu1.pixelInset.left,y,equipMenu1.pixelInset.width,height);	
		}
		
		// The right panel rises and is clamped at 0. The else-if keeps the text image still until
		// this panel is fully up.
		if (!(equipMenu2.pixelInset.top >= 0))
		{
			y = (int)equipMenu2.pixelInset.top;
			y = (int)(y + (speed2 * Time.deltaTime));
			if (y > 0)
				y = 0;
			equipMenu2.pixelInset = new Rect(equipMenu2.pixelInset.left,y,equipMenu2.pixelInset.width,equipMenu2.pixelInset.height);	
		}
	    else if (!(equipText.pixelInset.top <= equipTextMaxHeight))
		{
			y = (int)equipText.pixelInset.top;
			
			// The image moves an eighth of the remaining gap each frame, but at least one pixel,
			// and these steps do not use Time.deltaTime. On a 480-high screen it goes from 480
			// toward 200: a gap of 280 gives a step of 35 to 445, then a step of 30 to 415.
			minus = (int)((equipText.pixelInset.top - equipTextMaxHeight)/8);
			if (minus < 1) 
				minus = 1;
			
			y -= minus;
			
			if (y < equipTextMaxHeight)
				y = equipTextMaxHeight;
			
			equipText.pixelInset = new Rect(equipText.pixelInset.left,y,equipText.pixelInset.width,equipText.pixelInset.height);	
		}
	}
	
	public virtual void loadPlayerDetails ()
	{	
		playerName.text = Control.player_name;
		getLvl(Control.player_exp);
		
		infoValue[2].text = "" + Control.player_ap;
		infoValue[3].text = "" + Control.player_cash;
		
		infoValue[4].text = "" + Control.playerInfo.health + "/" + Control.playerInfo.maxHealth;
		
		// Maximum lives are the base retry count plus one per AP point in slot 1.
		var maxLives = Control.player_base_retry + 1 * Control.player_ap_slot[1];
		infoValue[5].text = "" + Control.playerInfo.life + "/" + maxLives;
		
		// Slots 2 to 5 each add 10 per AP point to their base value. For example, a base of 20
		// with 3 points shows 50%.
		infoValue[6].text = "" + ( Control.player_base_def + 10 * Control.player_ap_slot[2] ) + "%";
		infoValue[7].text = "" + ( Control.player_base_movement + 10 * Control.player_ap_slot[3] ) + "%";
		infoValue[8].text = "" + ( Control.player_base_supply + 10 * Control.player_ap_slot[4] ) + "sec";
		infoValue[9].text = "" + ( Control.player_base_bonus + 10 * Control.player_ap_slot[5] ) + "%";
	}
	
	/// <summary>
	/// Starts at level 1. Level 2 needs 50, and each following level needs the previous amount
	/// times 1.17, truncated. With 120 exp, 50 is taken for level 2, leaving 70 with 58 needed
	/// next. Taking 58 gives level 3 with 12 left and 67 needed, so it shows 3 and 12/67. At level
	/// 50 the remaining value is set equal to the amount needed, so the bar reads full.
	/// </summary>
	public virtual void getLvl (int exp)
	{
		var lvl = 1;
		var remainingExp = exp;
		var expNeeded = 50;
		
		while (remainingExp >= expNeeded)
		{
			lvl++;
			if (lvl == 50)
			{
				remainingExp = expNeeded;
				break;
			}
			remainingExp -= expNeeded;
			expNeeded = (int)(expNeeded * 1.170f);
		}
		
		infoValue[0].text = "" + lvl;
		infoValue[1].text = "" + remainingExp + "/" + expNeeded;
	}
	
	/// <summary>
	/// Guns 1 to 3 show their ammo in info values 11 to 13, and a refill costs the gun's
	/// ammoPrice for every missing round, shown in price texts 2 to 4. Price text 1, under the
	/// recover button, costs one credit for every missing health point.
	/// </summary>
	public virtual void updateWeaponList ()
	{
		var x = 0;
		
		// weaponList[x] is used as an index below, so equipment slots 0 to 2 must each hold a
		// weapon. Slot 3 is not read here.
		weaponList = permanentVariable.weaponManager.getPlayerEquippedWeapon();
		
		for (x = 0; x < 3; x++)
		{
			infoValue[10 + x].text = "" + Control.weapons[x].ammoLeft + "/" + Control.weapons[x].ammo;
			// For example, a 30-round gun with 12 left and an ammoPrice of 5 costs 18*5 = 90cr.
			prices[x + 1] = (Control.weapons[x].ammo - Control.weapons[x].ammoLeft) * permanentVariable.weaponManager.weapon[weaponList[x]].ammoPrice;
			priceText[x + 1].text = "" + prices[x + 1] + "cr";
		}
		
		// For example, 64 of 100 health costs 36cr.
		prices[0] = Control.playerInfo.maxHealth - Control.playerInfo.health;
		priceText[0].text = "" + prices[0] + "cr";
	}
	
	/// <summary>
	/// Runs only while Control has the supply menu open. The recover and refill buttons answer
	/// once the opening animation has shown them, and a price above the cash does nothing.
	/// </summary>
	public virtual void Update ()
	{
		var x = 0;
		
		if (Control.supplyMenu)
		{
			updateAnimatedUI();
			
			foreach (Touch touch in Input.touches)
			{
				if (touch.phase == TouchPhase.Began)
				{
					if (recoverButton.enabled && recoverButton.pixelInset.Contains(touch.position))
					{
						// A zero price, at full health or full ammo, passes this check and charges
						// nothing.
						if (prices[0] <= Control.player_cash)
						{
							Control.player_cash -= prices[0];
							Control.playerInfo.health = Control.playerInfo.maxHealth;
							Control.playerInfo.updateHealthBar();
							// Both are refreshed so the new cash shows and the price just paid
							// drops to zero.
							loadPlayerDetails();
							updateWeaponList();
						}
					}
					
					// Button x refills Control.weapons[x] and charges prices[x + 1].
					for (x = 0; x < weaponButton.Length; x++)
					{
						if (weaponButton[x].enabled && weaponButton[x].pixelInset.Contains(touch.position))
						{
							if (prices[x + 1] <= Control.player_cash)
							{
								Control.player_cash -= prices[x + 1];
								Control.weapons[x].ammoLeft = Control.weapons[x].ammo;
								// The HUD shows the ammo of the gun in hand.
								if (Control.playerInfo.weapon == Control.weapons[x])
									Control.playerInfo.weaponAmmo.text = "" + Control.weapons[x].ammoLeft;
								soundPlayer.play("RELOAD_SOUND", false);
								loadPlayerDetails();
								updateWeaponList();
							}
						}
					}
				}
				
				// The back button closes the menu when the finger lifts, so that touch does not
				// reach the right stick under it once the stage runs again. The supply countdown
				// starts again.
				if (touch.phase == TouchPhase.Ended && button.enabled && button.pixelInset.Contains(touch.position))
				{
					disableAllUI();
					Control.supplyMenu = false;
					Control.pauseGame = false;
					Control.supplyUnlock = false;
					// This uses the same formula as the supply seconds shown in infoValue[8].
					Control.secCountDown = Control.player_base_supply + 10 * Control.player_ap_slot[4];
				}
			}
		}
	}
	
	/// <summary>
	/// Sets the loading flag, shows the percentage text and starts loading the given build index in
	/// the background. Setting the background's z to 2 changes its draw order among the GUI
	/// elements.
	/// </summary>
	public virtual void loadScreen (int screen)
	{
		loading = true;
		percentage.enabled = true;
		background.transform.position = new Vector3(background.transform.position.x, background.transform.position.y, 2);
		
		loadingOperation = Application.LoadLevelAsync(screen);
	}

}
