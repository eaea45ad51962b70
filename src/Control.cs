/*
 * Runs a touch-controlled stage. On the first Start it places every HUD texture and text, scaling
 * from an 800x480 layout to the screen, loads the saved player from a text file, reads the
 * tutorial and medal text, and attaches the supply menu. Update then acts on the static flags in a
 * fixed order: the end-of-game result, tutorial paging or the sliding get-ready text before play,
 * the pause buttons while paused, and otherwise the two virtual sticks, the HUD buttons, camera
 * shake and a once-a-second supply and medal check. Player stats sit in static fields, and
 * savePlayerDetails writes them in the line order that loadPlayerDetails reads. getLvl works out
 * level, rank, AP and the mission percentage from exp.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public partial class Control : MonoBehaviour
{
    /// <summary>
    /// Start does its set-up only while this is true and clears it at once, so a second Start on
    /// the same component does nothing.
    /// </summary>
    public bool firstTime = true;
    /// <summary>
    /// Stick speed from getLeftButtonResponse, capped at controlArea pixels. It is scaled by
    /// movePercentage/100 and Time.deltaTime before each move.
    /// </summary>
    public float moveSpd = 0;
    /// <summary>
    /// Raw offset of the left touch from the left zone centre. Movement uses radian, not this
    /// vector.
    /// </summary>
    public Vector3 direction = new Vector3(0, -1, 0);
    /// <summary>
    /// Square stick zones of side controlArea in the bottom corners. Both touch positions and pixel
    /// insets count from the bottom-left of the screen.
    /// </summary>
    public Rect leftControlArea;
    public Rect rightControlArea;
    /// <summary>
    /// Copy of the Switch texture's rect. It is tested only for a touch that begins outside both
    /// stick zones.
    /// </summary>
    public Rect WeaponSwapArea;
    /// <summary>
    /// Side of each stick zone: 222 pixels on an 800-wide screen, scaled by width with integer
    /// division. For example, width 1280 gives 222*1280/800 = 355.
    /// </summary>
    public int controlArea;
    /// <summary>
    /// Knob size: 69 pixels at 800 wide. For example, width 1280 gives 69*1280/800 = 110.
    /// </summary>
    public int analogButton;
    /// <summary>
    /// Realtime of the last shot, used by getRightButtonResponse to hold the fire rate to the
    /// weapon's reload time.
    /// </summary>
    public float bulletTime = 0;
    /// <summary>
    /// radian is the left stick angle from its zone centre. radian2 is the angle of the last shot
    /// or melee strike from the right zone centre.
    /// </summary>
    public float radian = 0, radian2 = 0;
    public int controller = 0;
    public float[] touchTime = new float[3];
    public Vector2[] touchPos = new Vector2[3];
    public bool[] touchMoved = new bool[3];
    /// <summary>
    /// prevTouchLeftAnalog records whether the left stick was held last frame, so playDirection
    /// runs only on the frame the finger leaves. touchRightAnalog is reset at the start of each
    /// playing frame.
    /// </summary>
    public bool prevTouchLeftAnalog = false, touchRightAnalog = false;
    /// <summary>
    /// Player component on this same GameObject, fetched in Start before loadPlayerDetails applies
    /// stats to it.
    /// </summary>
    [NonSerialized]public static Player playerInfo;
    /// <summary>
    /// Rests for the knobs, centred in their zones. A knob returns here on any frame its zone has
    /// no touch.
    /// </summary>
    public Rect leftAnalogOriPos;
    public Rect rightAnalogOriPos;
    public GUITexture leftAnalog;
    public GUITexture rightAnalog;
    /// <summary>
    /// Tapped only once supplyUnlock is set by the countdown.
    /// </summary>
    [NonSerialized] public static GUITexture supplyButton;
    public GUITexture pauseButton;
    /// <summary>
    /// Update cycles weaponUse through 0 to 3 as an index into this array, so it needs at least
    /// four entries.
    /// </summary>
    [NonSerialized]public static WeaponObject[] weapons;
    [NonSerialized] public static int weaponUse = 0;
    /// <summary>
    /// Receives each accepted stick move as an x/y delta.
    /// </summary>
    public MapTiles tileMap;
    public float moveTime;
    /// <summary>
    /// Slides in from the right edge during the pre-game phase; see updateGetReadyText.
    /// </summary>
    public GUIText getReadyText;
    /// <summary>
    /// Per-frame step of the get-ready slide, in pixels.
    /// </summary>
    public int animatedFrame;
    public GUITexture midBar;

    public GUIText secText;
    /// <summary>
    /// Seconds until the supply button unlocks. It starts at base supply plus 10 per AP point in
    /// slot 4 and drops by one each second of play.
    /// </summary>
    [NonSerialized] public static int secCountDown;

    [NonSerialized] public static String player_name;
    [NonSerialized] public static int player_lvl;
    /// <summary>
    /// The exp value getLvl last handled. getLvl only does work when the exp passed in differs from
    /// it.
    /// </summary>
    public int player_previous_ex = 0;
    [NonSerialized] public static int player_exp;
    [NonSerialized] public static int player_ap;
    [NonSerialized] public static int player_cash;
    [NonSerialized] public static int player_base_health;
    [NonSerialized] public static int player_base_retry;
    [NonSerialized] public static int player_base_def;
    [NonSerialized] public static int player_base_movement;
    [NonSerialized] public static int player_base_supply;
    [NonSerialized] public static int player_base_bonus;
    /// <summary>
    /// Six AP allocations. loadPlayerDetails applies them as 0 health, 1 lives, 2 defence, 3
    /// movement, 4 supply time, 5 cash bonus.
    /// </summary>
    [NonSerialized] public static int[] player_ap_slot;
    /// <summary>
    /// Highest stage number cleared. calculateReward only raises it.
    /// </summary>
    [NonSerialized] public static int player_cleared_level;
    /// <summary>
    /// Comma-terminated list of unlocked medal indexes, for example "0,3,9,". It is rebuilt from
    /// medalUnlocked on every save.
    /// </summary>
    [NonSerialized] public static String player_medals;
    [NonSerialized] public static int player_kills;
    /// <summary>
    /// Total play seconds across saves, capped at 9999999 by savePlayerDetails.
    /// </summary>
    [NonSerialized] public static int player_time_spent;

    /// <summary>
    /// Speed percentage: base movement plus 10 per AP point in slot 3. For example, 110 moves 10%
    /// faster than moveSpd alone.
    /// </summary>
    public int movePercentage;

    public EquipMenu equipMenu;
    
    public GUIText cashText;
    public GUIText levelText;
    public GUIText stageText;
    public GUIText expText;
    public GUIText ammoText;

    public GUITexture pauseMenu;
    /// <summary>
    /// Pause rows: pausetext1 and pausetext2. Buttons 0 and 1 resume and quit; buttons 2 and 3
    /// confirm or cancel the quit.
    /// </summary>
    public GUIText[] pauseText;
    public GUITexture[] pauseButtons;
    public GUIText[] pauseButtontext;

    [NonSerialized]
    public static GUIText missionClear;
    [NonSerialized]
    public static bool gameStart = false;
    [NonSerialized]
    public static bool gameEnd = false;
    [NonSerialized]
    public static bool gameLose = false;
    [NonSerialized]
    public static bool supplyMenu = false;
    [NonSerialized]
    public static bool supplyUnlock;
    [NonSerialized]
    public static float shakeTimer;
    [NonSerialized]
    public static bool pauseGame = false;
    
    // GUI text fit screen area, no stretch or distorted
    [NonSerialized]
    public static Rect screenArea;

    /// <summary>
    /// Set when result handling starts, so rewards and saves run once.
    /// </summary>
    public bool loading = false;
    public float lastMeleeTime;
    /// <summary>
    /// 0 until the first frame after game end, which stamps it.
    /// </summary>
    public float gameEndTimer;
    /// <summary>
    /// Realtime the stage began, used by calculateReward for the time bonus.
    /// </summary>
    public float playTime;
    [NonSerialized]
    public static int enemyKilled;
    /// <summary>
    /// Realtime of the last once-a-second check.
    /// </summary>
    public float checkingTimer;

    public SupplyMenu supplyMenuInfo;
    public GameObject cameraView;

    //medal
    public bool[] medalUnlocked;
    /// <summary>
    /// Banner text per medal index, read from Stage/medal.
    /// </summary>
    public Medal[] medals;
    public float unlockedMedalTimer;
    /// <summary>
    /// Queue of up to five medal indexes waiting for a banner; -1 marks an empty slot.
    /// </summary>
    public int[] unlockedMedals;
    public GUITexture medalUnlockBG;
    public GUIText medalUnlockText;
    
    public GUITexture helpBackground;
    public bool tutorialOn = false;
    public GUIText[] tutorialText;
    public GUITexture[] tutorialButton;
    /// <summary>
    /// One entry per non-blank line of Stage/tutorial. Pages 0 to 2 read from it.
    /// </summary>
    public Tutorial[] tutorials;
    public int tutorialPageNo = 0;

    /// <summary>
    /// Found by name in Start. It supplies startTime, the managers and the reward fields the result
    /// screen shows.
    /// </summary>
    public PermanentVariable permanentVariable;
    public AsyncOperation loadingOperation;
    // Use this for initialization
    public virtual void Start()
    {
        // The block below runs once per component; see firstTime.
        if (firstTime)
        {
            firstTime = false;

            // Static fields keep their values across scene loads, so each new stage resets the
            // state flags here.
            gameStart = false;
            gameEnd = false;
            gameLose = false;
            supplyMenu = false;
            pauseGame = false;
            supplyUnlock = false;
            // MapTiles.createPlayer puts slot 0 in the hero's hands.
            weaponUse = 0;

            // Text area taken from Constants, with its y set to the negated startY.
            screenArea = new Rect(Constants.startX, -Constants.startY, Constants.screenWidth, Constants.screenHeight);

            // Loads build scene 7 on top of the current one without unloading it.
            Application.LoadLevelAdditive(7);

            GameObject findPermanentVariable = GameObject.Find("PermanentVariable");
            // Left unset when no object of that name exists.
            if (findPermanentVariable != null) this.permanentVariable = (PermanentVariable)findPermanentVariable.GetComponent("PermanentVariable");

            playerInfo = (Player)GetComponent("Player");

            // See controlArea for the scaling. At 800 wide the zones are 222 pixels square.
            controlArea = 222 * Constants.screenWidth /800;

            leftControlArea = new Rect(0, 0, controlArea, controlArea);
            rightControlArea = new Rect(Constants.screenWidth - controlArea, 0, controlArea, controlArea);

            analogButton = 69 * Constants.screenWidth / 800;
            // Centres the knob in the zone. At 800 wide this gives 111 - 34 = 77 for both x and y.
            int x = (controlArea/2) - analogButton / 2;
            int y = (controlArea / 2) - analogButton / 2;

            //float width, float height
            leftAnalogOriPos = new Rect(x, y, analogButton, analogButton);
            // Mirrors the x position into the right zone. At 800 wide this gives 800 - 111 - 34 =
            // 655; y is reused from the left knob.
            x = Constants.screenWidth - (controlArea / 2) - analogButton / 2;
            rightAnalogOriPos = new Rect(x, y, analogButton, analogButton);

            GUITexture leftcontroller = (GUITexture)GameObject.Find("ControllerL").GetComponent(typeof(GUITexture));
            GUITexture rightcontroller = (GUITexture)GameObject.Find("ControllerR").GetComponent(typeof(GUITexture));
            // The zone backgrounds are sized to exactly match the rects the touch tests use.
            leftcontroller.pixelInset = new Rect(0, 0, controlArea, controlArea);
            rightcontroller.pixelInset = new Rect(Constants.screenWidth - controlArea, 0, controlArea, controlArea);

            leftAnalog = (GUITexture)GameObject.Find("LeftAnalog").GetComponent(typeof(GUITexture));
            rightAnalog = (GUITexture)GameObject.Find("RightAnalog").GetComponent(typeof(GUITexture));
            leftAnalog.pixelInset = leftAnalogOriPos;
            rightAnalog.pixelInset = rightAnalogOriPos;

            /*
             * Weapon Menu
             */
            updateUIPosition(184, 0, 432, 69, "WeaponMenu");
            // WeaponSwapArea copies this texture's scaled rect, so the touch test matches what is
            // drawn.
            GUITexture WeaponSwap = updateUIPosition(360, 0, 114, 47, "Switch");
            WeaponSwapArea = WeaponSwap.pixelInset;

            /*
             * MID, Pause Button, Supply Button, Getready
             */
            pauseButton = updateUIPosition(661,444,139,36,"Pause");
            supplyButton = updateUIPosition(221, 21, 134, 27, "Supply");
            midBar = updateUIPosition(0, 215, 800, 49, "MidBar");
            updateUIPosition(0, 409, 413, 71, "TopBar");

            updateTextPosition(429, 48, "ammo_text");
            ammoText = updateTextPosition(527, 48, "ammo_no_text");

            updateTextPosition(480, 27, "nick");
            updateTextPosition(372, 21, "switch_text1");
            updateTextPosition(372, 10, "switch_text2");
            updateTextPosition(489, 2, "weapon_name");
            // Starts at layout x 800, the right edge, where updateGetReadyText slides it from.
            getReadyText = updateTextPosition(800, 225, "ready_text");
            updateTextPosition(691, 452, "pause_button_text");
            updateTextPosition(250,24, "supply_button_text");
            /*
             * Mission Info
             */
            cashText = updateTextPosition(75, 409, "cash_no_text");
            updateTextPosition(4, 411, "cash_text");
            missionClear = updateTextPosition(330, 456, "clear_no_text");
            updateTextPosition(280, 458, "clear_text");
            levelText = updateTextPosition(48, 429, "level_no_text");
            updateTextPosition(4, 431, "level_text");
            stageText = updateTextPosition(70, 458, "stage_no_text");
            updateTextPosition(2, 458, "stage_text");
            expText = updateTextPosition(180, 429, "xp_no_text");
            updateTextPosition(150, 431, "xp_text");

            secText = updateTextPosition(330, 50, "sec_no_text");
            updateTextPosition(355, 50, "sec_text");

            /*
             * Pause Menu
             */
            pauseMenu = updateUIPosition(107, 151, 586, 179, "PauseMenu");
            // pausetext1 goes at layout y 280 and pausetext2 at 170.
            pauseText = new GUIText[2];
            for (int i = 0; i < 2; i++)
                pauseText[i] = updateTextPosition(135, 280 - (110 * i), "pausetext" + (i + 1));

            pauseButtons = new GUITexture[4];
            pauseButtontext = new GUIText[4];
            pauseButtons[0] = updateUIPosition(205, 241, 188, 36, "pausebutton1");
            pauseButtons[1] = updateUIPosition(407, 241, 188, 36, "pausebutton2");
            pauseButtons[2] = updateUIPosition(356, 190, 139, 36, "pausebutton3");
            pauseButtons[3] = updateUIPosition(507, 190, 139, 36, "pausebutton4");
            pauseButtontext[0] = updateTextPosition(260, 250, "pausebuttontext1");
            pauseButtontext[1] = updateTextPosition(447, 250, "pausebuttontext2");
            pauseButtontext[2] = updateTextPosition(390, 199, "pausebuttontext3");
            pauseButtontext[3] = updateTextPosition(541, 199, "pausebuttontext4");
            // Hides the whole pause menu, including the quit-confirm buttons, until pause is
            // pressed.
            enablePauseMenu(false);

            // Allocated before loadPlayerDetails fills all six slots.
            player_ap_slot = new int[6];
            unlockedMedals = new int[5];
            // -1 marks each queue slot as free for insertUnlockMedal.
            for (int i = 0; i < 5; i++) unlockedMedals[i] = -1;

            medalUnlockBG = updateUIPosition(245, 452, 313, 28, "medal_unlocked_bg");
            medalUnlockText = updateTextPosition(250, 457, "medal_unlcoked_text");
            // The banner stays hidden until displayUnlockedMedal finds a queued medal.
            medalUnlockBG.enabled = false; medalUnlockText.enabled = false;

            supplyMenu = false;

            // Must exist before loadPlayerDetails sets the saved medal flags in it.
            medalUnlocked = new bool[29];
            // Runs after playerInfo and the HUD texts are set, because it applies stats to the
            // player and getLvl writes into those texts.
            loadPlayerDetails();
            loadMedalText();

            cameraView = GameObject.Find("Main Camera");
            // The supply menu is attached to the main camera object. Update calls its Initialize
            // when the supply button is tapped.
            supplyMenuInfo = (SupplyMenu)cameraView.AddComponent("SupplyMenu");

            shakeTimer = 0;

            // Must follow loadPlayerDetails, because the tutorial shows only when the loaded exp
            // is 0.
            initTutorial();
        }

    }

    // Update is called once per frame
    public virtual void Update()
    {
        // Update handles exactly one state per frame: game end, then pre-game, then paused, then
        // play.
        if (gameEnd)
        {
            // The result screen follows after a short wait, so the last death or kill can be seen.
            // loading makes the rewards and saves happen once.
            if (!loading)
            {
                // The first frame after the end stamps the time. The result work starts once more
                // than 2 real seconds have passed.
                if (gameEndTimer == 0)
                    gameEndTimer = Time.realtimeSinceStartup;
                else if (Time.realtimeSinceStartup - gameEndTimer > 2)
                {
                    loading = true;
                    if (!gameLose)
                    {
                        calculateReward();
                        // Weapon status changes made by calculateReward are saved only on a win.
                        permanentVariable.saveWeapons();
                    }
                    // Levels reached by the last kills or the clear bonus get their AP before the
                    // save; the next stage starts with the saved exp as already counted.
                    getLvl(player_exp);
                    savePlayerDetails();
                    // Scene 9 follows a win and scene 10 a loss, loaded asynchronously.
                    if (!gameLose) loadScreen(9);
                    else loadScreen(10);
                }
            }
        }
        else if (!gameStart)
        {
            // While the tutorial is open, the get-ready slide waits, so play cannot begin.
            if (tutorialOn)
            {
                foreach (Touch touch in Input.touches)
                    if (touch.phase == TouchPhase.Began)
                    {
                        // help_button1 is hidden on the first page.
                        if (tutorialButton[0].enabled && tutorialButton[0].pixelInset.Contains(touch.position))
                            updateTutorialPage(-1);
                        else if (tutorialButton[1].enabled && tutorialButton[1].pixelInset.Contains(touch.position))
                            updateTutorialPage(1);
                    }
            }
            else
                updateGetReadyText();
        }
        else if (pauseGame)
        {
            // While the supply menu is open it takes the touches itself.
            if (!supplyMenu)
            {
                foreach (Touch touch in Input.touches)
                    if (touch.phase == TouchPhase.Began)
                    {
                        // Resume: hides the menu and clears pauseGame, so the next frame runs the
                        // play branch.
                        if (pauseButtons[0].enabled && pauseButtons[0].pixelInset.Contains(touch.position))
                        {
                            enablePauseMenu(false);
                            pauseGame = false;
                        }
                        else if (pauseButtons[1].enabled && pauseButtons[1].pixelInset.Contains(touch.position))
                        {
                            // Quit asks first: buttons 3 (yes) and 4 (no) take the place of 1 and 2.
                            for (int i = 0; i < 4; i++)
                            {
                                pauseButtons[i].enabled = i >= 2;
                                pauseButtontext[i].enabled = i >= 2;
                            }
                        }
                        else if (pauseButtons[2].enabled && pauseButtons[2].pixelInset.Contains(touch.position))
                        {
                            // Confirmed quit saves the progress so far before loading scene 1.
                            savePlayerDetails();
                            loadScreen(1);
                        }
                        else if (pauseButtons[3].enabled && pauseButtons[3].pixelInset.Contains(touch.position))
                            enablePauseMenu(true);
                    }
            }
        }
        else
        {
            // Stick flags are rebuilt from the current touches each frame. A stick with no touch
            // this frame resets below.
            bool touchLeftAnalog = false;
            touchRightAnalog = false;
            foreach (Touch touch in Input.touches)
            {
                // A lifted finger no longer holds a stick.
                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                    continue;

                // The left zone is tested first, so a touch there never reaches the right stick or
                // the buttons.
                if (leftControlArea.Contains(touch.position))
                {
                    touchLeftAnalog = true;
                    moveSpd = getLeftButtonResponse(touch);
                    // The knob follows the finger, centred on it, and may leave the zone
                    // background.
                    leftAnalog.pixelInset = new Rect(touch.position.x - analogButton / 2, touch.position.y - analogButton / 2, analogButton, analogButton);

                    // Example: radian 0, moveSpd 200, movePercentage 100 and deltaTime 0.02 give
                    // moveX 4 and moveY 0.
                    float moveX = Mathf.Cos(radian) * moveSpd * movePercentage / 100 * Time.deltaTime;
                    float moveY = Mathf.Sin(radian) * moveSpd * movePercentage / 100 * Time.deltaTime;
                    // A blocked move is dropped whole: the hero does not slide along the obstacle.
                    // The sprite still turns and animates.
                    if (!collideObstacle(moveX, moveY))
                        tileMap.updateMove(moveX, moveY);
                    playerInfo.changeSprite(radian);
                    playerInfo.playAnim(true);
                }
                else if (rightControlArea.Contains(touch.position))
                {
                    touchRightAnalog = true;
                    // Same knob placement as the left stick.
                    rightAnalog.pixelInset = new Rect(touch.position.x - analogButton / 2, touch.position.y - analogButton / 2, analogButton, analogButton);

                    // A melee weapon strikes toward the stick, once per its reload time.
                    if (playerInfo.weapon.type == Constants.MELEE)
                    {
                        if (Time.realtimeSinceStartup - lastMeleeTime > playerInfo.weapon.reload)
                        {
                            lastMeleeTime = Time.realtimeSinceStartup;
                            // Angle from the right zone centre (screenWidth - controlArea/2,
                            // controlArea/2), computed the same way as in getRightButtonResponse.
                            radian2 = Mathf.Atan2(touch.position.y - controlArea / 2, touch.position.x - (Constants.screenWidth - controlArea / 2));
                            playerInfo.performMelee(radian2);
                        }
                    }
                    else
                        getRightButtonResponse(touch);
                }
                else if (touch.phase == TouchPhase.Began)
                {
                    if (WeaponSwapArea.Contains(touch.position))
                    {
                        // Cycles 0, 1, 2, 3, then back to 0.
                        weaponUse = (weaponUse + 1) % 4;
                        playerInfo.equipWeapon(weapons[weaponUse], weaponUse);
                    }
                    else if (pauseButton.pixelInset.Contains(touch.position))
                    {
                        pauseGame = true;
                        enablePauseMenu(true);
                    }
                    else if (supplyUnlock && supplyButton.pixelInset.Contains(touch.position))
                    {
                        // Setting pauseGame as well stops play, and the pause branch skips its own
                        // buttons while supplyMenu is true.
                        supplyMenu = true;
                        pauseGame = true;
                        supplyMenuInfo.Initialize();
                    }
                }
            }

            // The left knob returns to rest on any frame without a left-zone touch.
            if (!touchLeftAnalog)
            {
                leftAnalog.pixelInset = leftAnalogOriPos;
                // The hero stands on the frame the finger leaves only, so a strike, spawn or
                // death animation is not cut short.
                if (prevTouchLeftAnalog) playerInfo.playDirection();
            }
            prevTouchLeftAnalog = touchLeftAnalog;
            if (!touchRightAnalog) rightAnalog.pixelInset = rightAnalogOriPos;

            // Escape also covers the Android back key in Unity.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                pauseGame = true;
                enablePauseMenu(true);
            }

            // Cheap on frames where exp is unchanged, because getLvl compares against
            // player_previous_ex first.
            getLvl(player_exp);
            // getLvl writes the cash only when exp changes; the supply menu spends cash alone.
            cashText.text = "" + player_cash;
            stageText.text = "" + MapTiles.level;

            // A grenade or rocket blast sets shakeTimer; the camera shakes for half a second and
            // then rests at the origin again.
            if (shakeTimer > 0)
            {
                // Each frame within 0.5 real seconds moves the camera to a new random spot. After
                // that the shake ends and the camera returns to the origin.
                if (Time.realtimeSinceStartup - shakeTimer < 0.5f)
                    earthQuake();
                else
                {
                    shakeTimer = 0;
                    cameraView.transform.position = new Vector3(0, 0, cameraView.transform.position.z);
                }
            }

            // Once a second: the supply countdown and the medal rules, which read the level text
            // getLvl wrote above.
            if (Time.realtimeSinceStartup - checkingTimer >= 1)
            {
                // Restarting the interval from now means a slow frame delays the next check rather
                // than doubling it.
                checkingTimer = Time.realtimeSinceStartup;
                if (!supplyUnlock)
                {
                    // The countdown stops at 0 and unlocks supply once. After that it is no longer
                    // decremented.
                    secCountDown--;
                    if (secCountDown <= 0)
                    {
                        secCountDown = 0;
                        supplyUnlock = true;
                    }
                }
                checkMedalQualification();
            }
            // Rewritten every playing frame, even when the value has not changed.
            secText.text = "" + secCountDown;
            displayUnlockedMedal();
        }
    }

    /// <summary>
    /// Builds the help overlay and opens it when the player has no exp yet.
    /// </summary>
    public virtual void initTutorial()
    {
        //help mode
        helpBackground = updateUIPosition(0, 0, 800, 480, "help_bg");
        // Text must be loaded before updateTutorialPage reads a page.
        loadTutorialsText();
        tutorialText = new GUIText[8];
        tutorialText[0] = updateTextPosition(135, 320, "help_text1");
        tutorialText[1] = updateTextPosition(135, 280, "help_text2");
        // help_text3 to help_text6 go at layout y 240, 220, 200 and 180.
        for (int i = 2; i < 6; i++) tutorialText[i] = updateTextPosition(135, 240 - (20 * (i - 2)), "help_text" + (i + 1));
        // help_text7 and help_text8 sit over help_button1 (x 380) and help_button2 (x 520).
        tutorialText[6] = updateTextPosition(420, 138, "help_text7");
        tutorialText[7] = updateTextPosition(560, 138, "help_text8");
        tutorialButton = new GUITexture[2];
        for (int i = 0; i < 2; i++) tutorialButton[i] = updateUIPosition(380 + 140 * i, 130, 139, 36, "help_button" + (i + 1));

        //tutorial displayed the first time, while the player has no experience
        if (player_exp == 0) this.tutorialOn = true;
        enableTutorialUI(tutorialOn);
    }

    /// <summary>
    /// Shows or hides every tutorial element. Opening resets to page 0, where updateTutorialPage
    /// hides the back button again.
    /// </summary>
    public virtual void enableTutorialUI(bool enable)
    {
        for (int i = 0; i < 8; i++) this.tutorialText[i].enabled = enable;
        for (int i = 0; i < 2; i++) this.tutorialButton[i].enabled = enable;

        if (enable)
        {
            this.helpBackground.enabled = true;
            tutorialPageNo = 0;
            updateTutorialPage(0);
        }
        else
        {
            this.helpBackground.enabled = false;
        }
    }

    /// <summary>
    /// Moves by index pages: -1 back, 1 forward, 0 to redraw. Stepping back from page 0 is clamped
    /// to stay on page 0.
    /// </summary>
    public virtual void updateTutorialPage(int index)
    {
        if (tutorialPageNo + index < 0) index = 0;

        tutorialPageNo += index;

        // Pages 0 to 2 are shown. Going forward from page 2 reaches 3, which closes the tutorial
        // and lets the get-ready slide run.
        if (tutorialPageNo < 3)
        {
            this.tutorialText[0].text = this.tutorials[tutorialPageNo].title1;
            this.tutorialText[1].text = this.tutorials[tutorialPageNo].title2;
            this.tutorialText[2].text = this.tutorials[tutorialPageNo].text1;
            this.tutorialText[3].text = this.tutorials[tutorialPageNo].text2;
            this.tutorialText[4].text = this.tutorials[tutorialPageNo].text3;
            this.tutorialText[5].text = this.tutorials[tutorialPageNo].text4;

            //hide back button for 1st page
            if (tutorialPageNo == 0)
            {
                tutorialText[6].enabled = false;
                tutorialButton[0].enabled = false;
            }
            else
            {
                tutorialText[6].enabled = true;
                tutorialButton[0].enabled = true;
            }
        }
        else
        {
            this.enableTutorialUI(false);
            tutorialOn = false;
        }
    }

    /// <summary>
    /// Parses Stage/tutorial into one Tutorial per line, each with six '|' separated fields in
    /// title1, title2, text1 to text4 order.
    /// </summary>
    public virtual void loadTutorialsText()
    {
        TextAsset textFile = (TextAsset)Resources.Load("Stage/tutorial", typeof(TextAsset));
        StringReader reader = new StringReader(textFile.text);

        string lines = reader.ReadToEnd();
        reader.Close();
        String[] newLine = lines.Split('\n');
        String[] tileLine = null;
        // The last piece from the split is skipped. For text ending in a newline, that piece is
        // the empty one after it.
        tutorials = new Tutorial[newLine.Length - 1];

        for (int i = 0; i < newLine.Length - 1; i++)
            if (!newLine[i].Trim().Equals(String.Empty))
            {
                tileLine = newLine[i].Split('|');
                tutorials[i] = new Tutorial();
                tutorials[i].title1 = tileLine[0];
                tutorials[i].title2 = tileLine[1];
                tutorials[i].text1 = tileLine[2];
                tutorials[i].text2 = tileLine[3];
                tutorials[i].text3 = tileLine[4];
                tutorials[i].text4 = tileLine[5];
            }
    }

    /// <summary>
    /// Shows or hides the base pause menu. Buttons 2 and 3, the quit confirmation, are hidden in
    /// both cases and shown only by the quit button.
    /// </summary>
    public virtual void enablePauseMenu(bool enable)
    {
        this.pauseMenu.enabled = enable;
        for (int i = 0; i < 2; i++)
            this.pauseText[i].enabled = enable;

        for (int i = 0; i < this.pauseButtons.Length; i++)
        {
            if (i < 2)
            {
                this.pauseButtons[i].enabled = enable;
                this.pauseButtontext[i].enabled = enable;
            }
            else
            {
                this.pauseButtons[i].enabled = false;
                this.pauseButtontext[i].enabled = false;
            }
        }
    }

    /// <summary>
    /// Places a named GUITexture at a rect scaled from the 800x480 layout. Multiplying before
    /// dividing keeps the integer result close. For example, x 184 at width 1280 gives 235520/800 =
    /// 294.
    /// </summary>
    public virtual GUITexture updateUIPosition(int x, int y, int w, int h, String @object)
    {
        int x2 = (x * Constants.screenWidth/ 800);
        int y2 = (y * Constants.screenHeight / 480);
        int w2 = w * Constants.screenWidth / 800;
        int h2 = h * Constants.screenHeight / 480;
        // The object is looked up by name on every call, so it must exist and carry a GUITexture.
        GUITexture obj = (GUITexture)GameObject.Find(@object).GetComponent(typeof(GUITexture));
        obj.pixelInset = new Rect(x2,y2,w2,h2);
        return obj;
    }
    /// <summary>
    /// Same scaling as updateUIPosition, but it sets only the text's pixel offset; the text has no
    /// size.
    /// </summary>
    public virtual GUIText updateTextPosition(int x, int y, String @object)
    {
        int x2 = (x * Constants.screenWidth / 800);
        int y2 = (y * Constants.screenHeight / 480);
        GUIText obj = (GUIText)GameObject.Find(@object).GetComponent(typeof(GUIText));
        obj.pixelOffset = new Vector2(x2, y2);

        return obj;
    }

    public virtual void updateGetReadyText()
    {
        // The step is a tenth of the distance from screen centre, at least 2. At 800 wide the text
        // starts 400 away and moves 40, slows to 2 near the centre, then speeds up again leaving
        // to the left.
        int counter = (int)(getReadyText.pixelOffset.x - (Constants.screenWidth / 2));
        if (counter < 0) counter = -counter;
        animatedFrame = counter / 10;
        if (animatedFrame < 2) animatedFrame = 2;
        getReadyText.pixelOffset = new Vector2(getReadyText.pixelOffset.x - animatedFrame, getReadyText.pixelOffset.y);
        // The slide ends once the text passes x = -screenWidth/2. That starts play and puts the
        // text back at the right edge.
        if (getReadyText.pixelOffset.x < -(Constants.screenWidth / 2))
        {
            Control.gameStart = true;
            // 800 layout units scale to the screen width itself.
            int pixel = 800 * Constants.screenWidth / 800;
            Vector2 returnPixel = getReadyText.pixelOffset;
            returnPixel.x = pixel;
            getReadyText.pixelOffset = returnPixel;
            midBar.enabled = false;
            playTime = Time.realtimeSinceStartup;
        }
    }

    public virtual void savePlayerDetails()
    {
        // Overwrites player1.txt with one value per line, in the order loadPlayerDetails reads:
        // name, exp, AP, cash, six bases, six slots, cleared level, medals, kills, time.
        StreamWriter writer = new StreamWriter(Application.persistentDataPath + "/player1.txt");

        writer.WriteLine(player_name);
        writer.WriteLine(player_exp);
        writer.WriteLine(player_ap);
        writer.WriteLine(player_cash);
        writer.WriteLine(player_base_health);
        writer.WriteLine(player_base_retry);
        writer.WriteLine(player_base_def);
        writer.WriteLine(player_base_movement);
        writer.WriteLine(player_base_supply);
        writer.WriteLine(player_base_bonus);
        for (int a = 0; a < 6; a++)
            writer.WriteLine(player_ap_slot[a]);
        writer.WriteLine(player_cleared_level);
        // Example: flags set at 0 and 3 give "0,3,".
        player_medals = String.Empty;
        for (int a = 0; a < this.medalUnlocked.Length; a++)
            if (this.medalUnlocked[a]) player_medals += a + ",";
        writer.WriteLine(player_medals);
        writer.WriteLine(player_kills);

        DateTime nowTime = DateTime.Now;
        // Time is measured as seconds since midnight; a session that crosses midnight gets the
        // day added back.
        int nowTimeInSeconds = nowTime.Hour * 60 * 60 + nowTime.Minute * 60 + nowTime.Second;
        // Example: startTime 86000 and now 400 give -85600, and adding 86400 gives 800 seconds.
        int timeSpent = nowTimeInSeconds - permanentVariable.startTime;
        if (timeSpent < 0) timeSpent += 24 * 60 * 60;
        // Resetting the start means the next save or medal check counts only time after this save.
        permanentVariable.startTime = nowTimeInSeconds;
        player_time_spent += timeSpent;
        if (player_time_spent > 9999999) player_time_spent = 9999999;
        writer.WriteLine(player_time_spent);

        writer.Flush();
        writer.Close();
    }

    /// <summary>
    /// Reads player1.txt, which must already exist. Then it applies the base stats plus AP to the
    /// player and fills the HUD through getLvl.
    /// </summary>
    public virtual void loadPlayerDetails()
    {
        // The lines are read in the order savePlayerDetails writes them.
        StreamReader reader = File.OpenText(Application.persistentDataPath + "/player1.txt");
        string lines = reader.ReadToEnd();
        reader.Close();
        String[] playerData = lines.Split('\n');

        // getLvl replaces this with the rank name for the level.
        player_name = playerData[0];
        player_exp = int.Parse(playerData[1]);
        player_ap = int.Parse(playerData[2]);
        player_cash = int.Parse(playerData[3]);
        player_base_health = int.Parse(playerData[4]);
        player_base_retry = int.Parse(playerData[5]);
        player_base_def = int.Parse(playerData[6]);
        player_base_movement = int.Parse(playerData[7]);
        player_base_supply = int.Parse(playerData[8]);
        player_base_bonus = int.Parse(playerData[9]);
        for (int a = 0; a < 6; a++)
            player_ap_slot[a] = int.Parse(playerData[10 + a]);
        player_cleared_level = int.Parse(playerData[16]);
        player_medals = playerData[17];
        // "0,3,9," splits into "0", "3", "9", "", so the last piece is skipped.
        String[] medalList = player_medals.Split(',');
        for (int a = 0; a < medalList.Length - 1; a++)
            medalUnlocked[int.Parse(medalList[a])] = true;
        player_kills = int.Parse(playerData[18]);
        player_time_spent = int.Parse(playerData[19]);

        // Health, defence, movement, supply time and cash bonus add 10 per AP point, lives add 1.
        playerInfo.setHealth(player_base_health + 10 * player_ap_slot[0]);
        playerInfo.setLife(player_base_retry + player_ap_slot[1]);
        playerInfo.setDefense(player_base_def + 10 * player_ap_slot[2]);
        movePercentage = player_base_movement + 10 * player_ap_slot[3];
        // Example: base supply 60 with 2 points in slot 4 gives an 80-second countdown.
        secCountDown = player_base_supply + 10 * player_ap_slot[4];
        playerInfo.setCashBonus(player_base_bonus + 10 * player_ap_slot[5]);

        // getLvl only works when exp differs from player_previous_ex, and grants AP for the
        // thresholds that value had not reached. One above the saved exp makes this first call
        // fill the level, exp, cash and mission texts without granting AP again for levels
        // reached in earlier stages; afterwards player_previous_ex holds the saved exp.
        player_previous_ex = player_exp + 1;
        getLvl(player_exp);
        secText.text = "" + secCountDown;
    }

    /// <summary>
    /// Gets the level by repeatedly subtracting a threshold that starts at 50 and grows 17% a level
    /// with truncation (50, 58, 67, 78, 91, ...). Example: exp 120 passes 50 and 58, giving level 3
    /// and "12/67". If the previous exp was 60, only the second threshold is new, so 2 AP are
    /// added.
    /// </summary>
    public virtual void getLvl(int exp)
    {
        if (player_previous_ex != exp)
        {
            int level = 1, remainingExp = exp, standardExp = 50;
            int previous_exp = player_previous_ex;
            player_previous_ex = exp;
            while (remainingExp >= standardExp)
            {
                level++;
                // Level 50 stops the loop before any AP grant for it. The exp text then shows the
                // full threshold over itself.
                if (level == 50)
                {
                    remainingExp = standardExp;
                    break;
                }

                // previous_exp is reduced in step with remainingExp, so AP is only granted for
                // thresholds the old total had not already crossed. That means 2 AP for each newly
                // gained level.
                if (previous_exp < standardExp) player_ap += 2;
                remainingExp -= standardExp;
                previous_exp -= standardExp;
                standardExp = (int)(standardExp * 1.17f);
            }
            levelText.text = "" + level;
            expText.text = "" + remainingExp + "/" + standardExp;

            // Rank name by level band, stored in player_name and saved with the player.
            if (level < 4) player_name = "Recruit";
            else if (level < 7) player_name = "Seasoned";
            else if (level < 10) player_name = "Front Ready";
            else if (level < 13) player_name = "Private";
            else if (level < 16) player_name = "PFC";
            else if (level < 20) player_name = "PSC";
            else if (level < 22) player_name = "Lcorporal";
            else if (level < 24) player_name = "Corporal";
            else if (level < 26) player_name = "CFC";
            else if (level < 28) player_name = "CSC";
            else if (level < 30) player_name = "CTC";
            else if (level < 32) player_name = "3rdSergeant";
            else if (level < 34) player_name = "2ndSgt";
            else if (level < 36) player_name = "1stSgt";
            else if (level < 38) player_name = "Staff Sgt";
            else if (level < 40) player_name = "Master Sgt";
            else if (level < 41) player_name = "3rdWO";
            else if (level < 42) player_name = "2ndWO";
            else if (level < 44) player_name = "1stWO";
            else if (level < 46) player_name = "Master WO";
            else if (level < 48) player_name = "Senior WO";
            else if (level < 50) player_name = "Chief WO";
            else player_name = "Master Chief";

            // Finished waves count as whole shares and the current wave adds its share times the
            // kill fraction. Example: 4 waves, on wave 2 with 5 of 10 killed gives 25 + 25*5/10 =
            // 37. With 3 waves, integer division tops out at 99, which the line below lifts to
            // 100.
            int stagePercentage = (int)(((MapTiles.enemyWave - 1) * 100) / permanentVariable.enemyManager.enemy[MapTiles.level - 1].wave);
            stagePercentage += 100 / permanentVariable.enemyManager.enemy[MapTiles.level - 1].wave * enemyKilled / MapTiles.totalEnemies;
            //if last wave and all enemy killed, full %
            if (MapTiles.enemyWave == permanentVariable.enemyManager.enemy[MapTiles.level - 1].wave && enemyKilled == MapTiles.totalEnemies) stagePercentage = 100;
            
            missionClear.text = "" + stagePercentage + "%";

            // Cash is shown here so a level change also refreshes it.
            cashText.text = "" + player_cash;
        }
    }

    /// <summary>
    /// Tests each locked medal against its rule and queues newly won ones for the banner. Indexes
    /// 12 to 23 have no rule here, so this method leaves them as they are.
    /// </summary>
    public virtual void checkMedalQualification()
    {
        // Same midnight wrap as savePlayerDetails. The current session's time is added to the
        // saved total without changing startTime.
        DateTime nowTime = DateTime.Now;
        int nowTimeInSeconds = nowTime.Hour * 60 * 60 + nowTime.Minute * 60 + nowTime.Second;
        int timeSpent = nowTimeInSeconds - permanentVariable.startTime;
        if (timeSpent < 0) timeSpent += 24 * 60 * 60;

        for (int i = 0; i < this.medalUnlocked.Length; i++)
        {
            if (!medalUnlocked[i])
            {
                switch (i)
                {
                    case 0:
                        if (player_cash >= 10000)
                        {
                            medalUnlocked[i] = true;
                            this.insertUnlockMedal(i);
                        }
                        break;
                    case 1:
                        if (player_cash >= 50000)
                        {
                            medalUnlocked[i] = true;
                            this.insertUnlockMedal(i);
                        }
                        break;
                    case 2:
                        if (player_cash >= 1000000)
                        {
                            medalUnlocked[i] = true;
                            this.insertUnlockMedal(i);
                        }
                        break;
                    case 3:
                        // The level rules parse the level text that getLvl writes, not a stored
                        // number.
                        if (int.Parse(levelText.text) >= 5)
                        {
                            medalUnlocked[i] = true;
                            this.insertUnlockMedal(i);
                        }
                        break;
                    case 4:
                        if (int.Parse(levelText.text) >= 20)
                        {
                            medalUnlocked[i] = true;
                            this.insertUnlockMedal(i);
                        }
                        break;
                    case 5:
                        if (int.Parse(levelText.text) >= 50)
                        {
                            medalUnlocked[i] = true;
                            this.insertUnlockMedal(i);
                        }
                        break;
                    case 6:
                        if (player_time_spent + timeSpent >= 3600)
                        {
                            medalUnlocked[i] = true;
                            this.insertUnlockMedal(i);
                        }
                        break;
                    case 7:
                        if (player_time_spent + timeSpent >= 12 * 3600)
                        {
                            medalUnlocked[i] = true;
                            this.insertUnlockMedal(i);
                        }
                        break;
                    case 8:
                        if (player_time_spent + timeSpent >= 24 * 3600)
                        {
                            medalUnlocked[i] = true;
                            this.insertUnlockMedal(i);
                        }
                        break;
                    case 9:
                        if (player_kills >= 500)
                        {
                            medalUnlocked[i] = true;
                            this.insertUnlockMedal(i);
                        }
                        break;
                    case 10:
                        if (player_kills >= 5000)
                        {
                            medalUnlocked[i] = true;
                            this.insertUnlockMedal(i);
                        }
                        break;
                    case 11:
                        if (player_kills >= 50000)
                        {
                            medalUnlocked[i] = true;
                            this.insertUnlockMedal(i);
                        }
                        break;
                    case 24:
                        // clearLevel is the stage just cleared, set by calculateReward, not the
                        // highest one.
                        if (permanentVariable.clearLevel >= 12)
                        {
                            medalUnlocked[i] = true;
                            this.insertUnlockMedal(i);
                        }
                        break;
                    case 25:
                        if (permanentVariable.clearLevel >= 24)
                        {
                            medalUnlocked[i] = true;
                            this.insertUnlockMedal(i);
                        }
                        break;
                    case 26:
                        if (permanentVariable.clearLevel >= 36)
                        {
                            medalUnlocked[i] = true;
                            this.insertUnlockMedal(i);
                        }
                        break;
                    case 27:
                        if (permanentVariable.clearLevel >= 48)
                        {
                            medalUnlocked[i] = true;
                            this.insertUnlockMedal(i);
                        }
                        break;
                    case 28:
                        if (permanentVariable.clearLevel >= 60)
                        {
                            medalUnlocked[i] = true;
                            this.insertUnlockMedal(i);
                        }
                        break;
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Fills the result values on permanentVariable and applies them to the player. Clear and
    /// survival rewards go to cash; clear XP and time bonus go to exp.
    /// </summary>
    public virtual void calculateReward()
    {
        permanentVariable.clearLevel = MapTiles.level;
        permanentVariable.clearReward = permanentVariable.enemyManager.enemy[MapTiles.level - 1].rewardcr;
        permanentVariable.clearXPBonus = permanentVariable.enemyManager.enemy[MapTiles.level - 1].rewardxp;
        // Example: bestTime 120 and 90 seconds played give 30 seconds left, so a 300 exp bonus.
        // Finishing slower gives 0.
        int timeRem = (int)(permanentVariable.enemyManager.enemy[MapTiles.level - 1].bestTime - (Time.realtimeSinceStartup - playTime));
        if (timeRem > 0) permanentVariable.timeBonus = timeRem * 10; else permanentVariable.timeBonus = 0;
        // Example: health 40, 2 lives and max health 100 give (40 + 200) * 10 = 2400 cash.
        permanentVariable.survivalReward = (playerInfo.health + playerInfo.life * playerInfo.maxHealth) * 10;

        player_cash += permanentVariable.clearReward + permanentVariable.survivalReward;
        player_exp += permanentVariable.clearXPBonus + permanentVariable.timeBonus;
        player_ap += 2; //add 2 points for each completion
        int idToIndex = 0;
        // Each stage lists three unlock ids. A negative index from getIndexById shows "-" in that
        // slot.
        for (int idx = 0; idx < 3; idx++)
        {
            idToIndex = permanentVariable.weaponManager.getIndexById(permanentVariable.enemyManager.enemy[MapTiles.level - 1].unlock[idx]);
            if (idToIndex >= 0)
            {
                // Only status 0 is raised to 1; any higher status is kept.
                if (permanentVariable.weaponManager.weapon[idToIndex].status == 0) permanentVariable.weaponManager.weapon[idToIndex].status = 1;
                //use to get the unlock item name
                permanentVariable.unlock[idx] = permanentVariable.weaponManager.weapon[idToIndex].weaponName;
            }
            else permanentVariable.unlock[idx] = "-";
        }

        //if current level is higher than the recorded one, record the clear level
        if (MapTiles.level > Control.player_cleared_level) Control.player_cleared_level = MapTiles.level;
    }

    /// <summary>
    /// Moves the camera to a random whole-number x and y from -3 to 3, since the int Range excludes
    /// its maximum. These are absolute positions, not offsets, so repeated frames jitter around the
    /// origin.
    /// </summary>
    public virtual void earthQuake()
    {
        int counter = UnityEngine.Random.Range(-3, 4);
        Vector3 newLook = cameraView.transform.position;
        newLook.x = counter;
        cameraView.transform.position = newLook;

        counter = UnityEngine.Random.Range(-3, 4);
        newLook = cameraView.transform.position;
        newLook.y = counter;
        cameraView.transform.position = newLook;
    }

    /// <summary>
    /// Each line holds four comma-separated fields: title1, title2, image, description. The line's
    /// position is the medal index used by medalUnlocked.
    /// </summary>
    public virtual void loadMedalText()
    {
        //read medal title and desc from text
        TextAsset textFile = (TextAsset)Resources.Load("Stage/medal", typeof(TextAsset));
        StringReader reader = new StringReader(textFile.text);
        string lines = reader.ReadToEnd();
        reader.Close();
        String[] newLine = lines.Split('\n');
        String[] medalInfo = null;
        medals = new Medal[newLine.Length - 1];
        for (int i = 0; i < newLine.Length - 1; i++)
            if (!newLine[i].Trim().Equals(String.Empty))
            {
                medalInfo = newLine[i].Split(',');
                medals[i] = new Medal();
                medals[i].title1 = medalInfo[0];
                medals[i].title2 = medalInfo[1];
                medals[i].image = medalInfo[2];
                medals[i].description = medalInfo[3];
            }
    }

    /// <summary>
    /// Shows one banner at a time for 5 real seconds. When the banner is free, the front of the
    /// queue is shown and the rest shift up one place.
    /// </summary>
    public virtual void displayUnlockedMedal()
    {
        if (!medalUnlockBG.enabled)
        {
            if (this.unlockedMedals[0] > -1)
            {
                medalUnlockText.text = medals[this.unlockedMedals[0]].title1 + " " + medals[this.unlockedMedals[0]].title2 + " unlocked";
                //shift
                for (int i = 1; i < 5; i++) this.unlockedMedals[i - 1] = this.unlockedMedals[i];
                this.unlockedMedals[4] = -1;

                unlockedMedalTimer = Time.realtimeSinceStartup;
                medalUnlockText.enabled = true;
                medalUnlockBG.enabled = true;
            }
        }
        else
        {
            if (Time.realtimeSinceStartup - unlockedMedalTimer > 5)
            {
                medalUnlockText.enabled = false;
                medalUnlockBG.enabled = false;
            }
        }
    }

    /// <summary>
    /// Queues a medal in the first free slot. With all five slots full, the medal stays unlocked
    /// but gets no banner.
    /// </summary>
    public virtual void insertUnlockMedal(int medal)
    {
        for (int i = 0; i < 5; i++)
            if (this.unlockedMedals[i] == -1)
            {
                unlockedMedals[i] = medal;
                break;
            }
    }

    /// <summary>
    /// Starts an asynchronous scene load and keeps the operation.
    /// </summary>
    public virtual void loadScreen(int screen)
    {
        this.loadingOperation = Application.LoadLevelAsync(screen);
    }


    /// <summary>
    /// The obstacle rects are shifted against the proposed move, as the map scroll shifts them, and
    /// then tested against the current position. This has the same effect as testing the moved
    /// position against fixed obstacles.
    /// </summary>
    public virtual bool collideObstacle(float moveX, float moveY)
    {
        Rect tempWallInfo = new Rect();
        // Only the hero's position point is tested, not a sprite-sized box.
        Vector2 myPos = new Vector2(transform.position.x, transform.position.y);

        for (int i = 0; i < MapTiles.obstacleInfo.Length; i++)
        {
            // An obstacle shot down, or dropped when no free place was found, is destroyed and no
            // longer blocks, though its entry and last rect stay in the array.
            if (MapTiles.obstacleInfo[i] == null) continue;
            tempWallInfo = new Rect(MapTiles.obstacleInfo[i].rect.left - moveX, MapTiles.obstacleInfo[i].rect.top - moveY, MapTiles.obstacleInfo[i].rect.width, MapTiles.obstacleInfo[i].rect.height);
            if (tempWallInfo.Contains(myPos))
            {
                return true;
            }
        }
        return false;
    }

    //detect click or moved screen area
    public virtual float getLeftButtonResponse(Touch touch)
    {
        // Offset of the finger from the left zone centre (controlArea/2, controlArea/2).
        Vector3 movement = new Vector3(touch.position.x, touch.position.y, 0) - new Vector3(controlArea / 2, controlArea / 2, 0);
        radian = Mathf.Atan2(movement.y, movement.x);
        direction = movement;

        // Speed is 2.5 times the finger's distance from centre, capped at controlArea. With a 222
        // zone, 40 pixels gives 100, and anything from about 89 pixels out gives 222.
        float moveConstant = Vector2.Distance(touch.position, new Vector2(controlArea / 2, controlArea / 2)) * 2.5f;
        if (moveConstant < 0) moveConstant = -moveConstant;
        if (moveConstant > controlArea) moveConstant = controlArea;
        return moveConstant;
    }

    //"this" shoot bullet or spike
    public virtual void getRightButtonResponse(Touch touch)
    {
        // Fires at most once per reload seconds. Touches in between only move the knob.
        if (Time.realtimeSinceStartup - bulletTime > playerInfo.weapon.reload)
        {
            bulletTime = Time.realtimeSinceStartup;

            // Offset from the right zone centre, giving the aim angle; the distance does not
            // matter here.
            Vector3 movement = new Vector3(touch.position.x, touch.position.y, 0) - new Vector3(Constants.screenWidth - controlArea / 2, controlArea / 2, 0);
            radian2 = Mathf.Atan2(movement.y, movement.x);
            playerInfo.weaponShoot(radian2);

        }
    }
}
