/*
 * Sets up a level and runs its map scrolling and enemy waves. On the first Start it reads the save
 * component, then builds sounds, weapons, effect pools, the enemy pool, the player, the tile map
 * and the obstacles, in an order where each step uses what earlier steps produced. A fixed grid of
 * tile objects acts as a moving window onto a larger map read from a text asset: scroll requests
 * build up through updateMove, and Update applies them once per frame through updateMap. Enemies
 * arrive in waves parsed from the save's enemy data. They are pooled ten per type and spawned at
 * most one per second into fixed slots, and the next wave is built once every spawn is used up and
 * nothing is still rendering.
 */
using UnityEngine;
using System;
using System.IO;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

[Serializable]
public class MapTiles : MonoBehaviour {
	//in game variabables
	public bool firstTime = true;
	public int counter = 1;
	public int maxEnemySpawn = 15;
	public int maxEnemy = 3;
	public int enemySpawnPerTime = 5;
	/// <summary>
	/// Real time of the last spawn attempt. Update compares it with Time.realtimeSinceStartup and
	/// waits more than 1 second between attempts.
	/// </summary>
	public float enemySpawnTime;
	public int maxWeapon = 4;
	public int maxTileRow = 4;
	public int maxTileCol = 4;
	public int maxTiles;


	/// <summary>
	/// One entry per spawn slot, holding an index into enemyList, or -1 if the slot has not been
	/// used since the wave was created. Each slot also matches the indicator of the same index.
	/// </summary>
	public int[] enemy;
	/// <summary>
	/// Pool of enemy objects, ten per enemy type in the current wave, so type t owns entries t*10
	/// to t*10+9.
	/// </summary>
	public GameObject[] enemyList;
	
	public WeaponObject[] weapons; // 0 - assualt, 1 - sniper, 2 - grenade, 3 - rocket, 4 - machineGun, 5 - shotGun

	public TileObject[] tiles;
	/// <summary>
	/// Tile frame numbers loaded by loadMapData. The first index runs down the map (mapCol entries)
	/// and the second runs across it (mapRow entries).
	/// </summary>
	public int[,] map;
	public int mapStartX;
	public int mapStartY;
	public int tileWidth;
	public int tileHeight;
	/// <summary>
	/// For each visible grid cell [row, column], the index into tiles of the object shown there.
	/// updateMap2 rearranges it as tiles wrap around.
	/// </summary>
	public int[,] screenMap;
	/// <summary>
	/// How far updateMap2 has scrolled into the current tile, kept between 0 and the tile size. For
	/// example, after 300 px right with 256 px tiles it holds 44.
	/// </summary>
	public float moveX = 0.0f;
	public float moveY = 0.0f;
	
	/// <summary>
	/// Map scroll offset in whole pixels. X grows to the right from 0. Y is 0 at the top and
	/// negative going down.
	/// </summary>
	public static int mapMoveX;
	public static int mapMoveY;
	
	public int mapCol;
	public int mapRow;
	
	public int tileScale;
	
	public SoundPlayer soundPlayer;
	
	public string mapData;
	
	//blood and dead Effects variables
	public static GameObject[]	smallBloodEffect;
	public static GameObject[]	bigBloodEffect;
	
	public static GameObject[]	smallDeadEffect;
	public static GameObject[]	bigDeadEffect;
	public static GameObject[]	bloodEffect;
	public static GameObject[]	deadEffect;
	
	/// <summary>
	/// Scroll requested through updateMove during this frame. Update applies it and then resets it
	/// to 0.
	/// </summary>
	public float mapToMoveX = 0.0f;
	public float mapToMoveY = 0.0f;
	
	/// <summary>
	/// Movement that could not scroll the map because an edge was reached, so it is left for the
	/// player to move on screen. Each axis is clamped to half the screen.
	/// </summary>
	public static float playerToMoveX = 0.0f;
	public static float playerToMoveY = 0.0f;
	
	public GameObject[]	obstacles;
	
	/// <summary>
	/// Stage number, starting at 1. It picks the map text asset, the map theme, the obstacle set
	/// (one set per 12 stages) and the enemy data entry (level-1).
	/// </summary>
	public static int level;
	public int totalObstacles;
	public static Obstacle[] obstacleInfo;
	
	/// <summary>
	/// One GUI texture per spawn slot. Update passes the slot number to setIndicator on each enemy
	/// it spawns.
	/// </summary>
	public static GUITexture[] indicators;
	
	public int[] weaponList; // the first 3 are pistol, assualt, machine gun while the final one is the user selected one
	/// <summary>
	/// Number of waves built so far for this level. createEnemies uses it as the index of the next
	/// wave.
	/// </summary>
	public static int 		enemyWave;
	public int[] enemyTotal; // how many in total then store in enemy
	/// <summary>
	/// Sum of all quantities in the current wave, computed when the wave is built. Unlike
	/// enemyTotal, it is not decreased as enemies spawn.
	/// </summary>
	public static int       totalEnemies;
	
	//game save
	public static PermanentVariable permanentVariable;
	
	/// <summary>
	/// Field initializers run before this body, so the sizes come from the declared defaults:
	/// (4+1)*(4+1) = 25 tiles, a 5x5 screenMap, 15 enemy slots and 4 weapons. createWeapons and
	/// createMap then write into these elements directly without creating them.
	/// </summary>
	public MapTiles() {
		maxTiles = (maxTileRow+1)*(maxTileCol+1);
		enemy = new int[maxEnemySpawn];
		weapons = new WeaponObject[maxWeapon];
		tiles = new TileObject[maxTiles];
		screenMap = new int[maxTileCol+1, maxTileRow+1];
	}
	
	// Use this for initialization
	public virtual void Start () {
		// Setup runs only once per instance. The statics reset here (wave, enemy count, level)
		// start from known values before the save is read.
		if( firstTime == true) {
			firstTime = false;
			enemyWave = 0;
			totalEnemies = 0;
			level = 1;
			
			//set up the view
			var view = GameObject.Find("View");
			if(view!=null) {
				OTView otView = (OTView)view.GetComponent("OTView");
				// The world bounds are centered on the origin, so world coordinates run from minus
				// half to plus half the screen size on each axis.
				otView._worldBounds = new Rect(-Constants.screenWidth/2, -Constants.screenHeight/2, Constants.screenWidth, Constants.screenHeight);
				otView._pixelPerfectResolution = new Vector2(Constants.screenWidth, Constants.screenHeight);
			}
			
			//get permanentVariable
			var permanentObject = GameObject.Find("PermanentVariable");
			if(permanentObject!=null) {
				permanentVariable = (PermanentVariable)permanentObject.GetComponent("PermanentVariable");
				updateWeaponList();
				//get level
				level = permanentVariable.currentStage;
			}
			
			// The order matters. createSounds reads permanentVariable. createWeapons needs
			// weaponList and soundPlayer. createPlayer needs the weapons and soundPlayer.
			// createMap needs tileScale.
			createSounds();
			
			createIndicators();
			createWeapons();
			createBloodEffect();
			
			createEnemies();
			createPlayer();
			// Scales a 256 px tile from the 800 px design width using integer math. For example, a
			// width of 1280 gives 256*1280/800 = 409 (409.6 truncated).
			tileScale = 256*Constants.screenWidth/800;
			createMap();
			// Obstacles are spread over the whole map, so they need its size and tileScale.
			createObstacles();
			System.GC.Collect();
		}
	}

	/// <summary>
	/// Makes one GUI texture per enemy spawn slot, each 50x50 in design units. With a zero
	/// transform scale, the pixelInset alone sets the texture's on-screen size.
	/// </summary>
	public virtual void	createIndicators () {
		GameObject	gameObject = null;
		indicators = new GUITexture[maxEnemySpawn];
		for (int i=0; i<maxEnemySpawn; i++) {
			
			gameObject = new GameObject ();
			Vector3 scale = gameObject.transform.localScale;
			scale.x = 0;
			scale.y = 0;
			gameObject.transform.localScale = scale;
			
			Vector3 position = gameObject.transform.position;
			position.z = 1.9f;
			gameObject.transform.position = position;
			indicators[i] = (GUITexture)gameObject.AddComponent(typeof(GUITexture));
			indicators[i] = updateUIPosition(0, 0, 50, 50, indicators[i]);
			indicators[i].enabled = true;
		}
	}

	/// <summary>
	/// Maps coordinates from an 800x480 design space to the real screen using integer division. For
	/// example, w=50 on a 1024-wide screen gives 64, and h=50 on a 600-high screen gives 62 (62.5
	/// truncated). It returns the same texture it was given.
	/// </summary>
	public virtual GUITexture updateUIPosition(int x, int y, int w, int h, GUITexture gui) {
		//create some temporary variables
		int tempX = x*Constants.screenWidth/800;
		int tempY = y*Constants.screenHeight/480;
		int tempW = w*Constants.screenWidth/800;
		int tempH = h*Constants.screenHeight/480;
		
		//apply changes to position
		gui.pixelInset = new Rect(tempX, tempY, tempW, tempH);
		return gui;
	}

	public virtual void createObstacles() {
		if(MapTiles.level == 1)
			totalObstacles = 10;
		else
			totalObstacles = 10;
		
		Vector2 position = new Vector2(0,0);
		int tryTimes = 0;
		Rect rect;
		
		OTSprite sprite = null;
		
		// Twice totalObstacles objects are made, 20 here. Each is drawn from only totalObstacles
		// variants.
		obstacles = new GameObject[totalObstacles*2];
		obstacleInfo = new Obstacle[totalObstacles*2];
		for(int i=0; i<totalObstacles*2; i++) {
			// The path is built from (level-1)/12+1 and a variant from 1 to totalObstacles, since
			// the integer Random.Range excludes its max. For level 13 this gives "Obstacle2_"
			// followed by 1 to 10.
			obstacles[i] = (GameObject)Instantiate(Resources.Load("Prefabs/obstacle/Obstacle" + (((MapTiles.level-1)/12)+1) + "_" + Random.Range(1, totalObstacles+1)));
			obstacleInfo[i] = (Obstacle)obstacles[i].GetComponent("Obstacle");
			sprite = (OTSprite)obstacles[i].GetComponent("OTSprite");
			//initialize obstacle tag types etc.
			obstacleInfo[i].Init();
			
			position = new Vector2(0,0);
			tryTimes = 0;
			while(true) {
				// X ranges over the map width (mapRow*tileScale) from startX. Y goes downward from
				// startY over the map height (mapCol*tileScale). The +1 makes the far edge
				// reachable.
				position = new Vector2(Constants.startX + Random.Range(0,this.mapRow*tileScale+1), Constants.startY - Random.Range(0,this.mapCol*tileScale+1));
				obstacleInfo[i].placeOnMap(position);//else then will effect the size of the object (wrong this after moving this can cause impossible since the size shape hasn't been set)
				tryTimes++;
				// Ten positions are tested. On the eleventh placement the obstacle is untagged and
				// destroyed without a test, and the loop moves on to the next obstacle.
				if(tryTimes > 10) {
					obstacles[i].tag = "Untagged";
					Destroy(obstacleInfo[i]);
					Destroy(obstacles[i]);
					break;
				}
				// The candidate is placed first and then tested, so the rect passed in is the one
				// read after this placement.
				if(isValidSpawnPosition(i, obstacleInfo[i].rect)) {
					break;
				}
			}
			
			if(obstacles[i]!=null) obstacleInfo[i].placeOnMap(position);//else then will effect the size of the object (wrong this after moving this can cause impossible since the size shape hasn't been set)
		}
	}

	/// <summary>
	/// Wraps this object's AudioSource, applies the saved sound on/off setting and registers the
	/// reload clip under the key "RELOAD_SOUND".
	/// </summary>
	public virtual void createSounds() {
		soundPlayer = new SoundPlayer(audio);
		soundPlayer.setSound(permanentVariable.soundOn);
		soundPlayer.loadSound("RELOAD_SOUND", "Sounds/Reload");
	}

	public virtual void updateWeaponList() {
		weaponList = permanentVariable.weaponManager.getPlayerEquippedWeapon();
	}

	/// <summary>
	/// Fills every weapon slot from the weaponManager entry named by weaponList at the same index,
	/// so weaponList must have at least weapons.Length entries.
	/// </summary>
	public virtual void createWeapons() {
		for(int i=0; i<weapons.Length; i++) {
			weapons[i].index = weaponList[i];
			weapons[i].prefab = permanentVariable.weaponManager.weapon[weaponList[i]].prefab;
			weapons[i].name = permanentVariable.weaponManager.weapon[weaponList[i]].weaponNick;
			weapons[i].type = permanentVariable.weaponManager.weapon[weaponList[i]].weaponType;
			// Both the current and the maximum ammo start at the weapon's maximum, so every weapon
			// begins fully loaded.
			weapons[i].ammoLeft = weapons[i].ammo = permanentVariable.weaponManager.getMaxAmmo(weaponList[i]);
			weapons[i].damage = permanentVariable.weaponManager.getDamage(weaponList[i]);
			weapons[i].speed = permanentVariable.weaponManager.getBulletSpeed(weaponList[i]);
			weapons[i].shots = permanentVariable.weaponManager.getShots(weaponList[i]);
			weapons[i].reload = permanentVariable.weaponManager.getReloadSpeed(weaponList[i]);
			weapons[i].reflect = false;
			weapons[i].particle = permanentVariable.weaponManager.weapon[weaponList[i]].particle;
			weapons[i].sound = permanentVariable.weaponManager.weapon[weaponList[i]].sound;
			// Each weapon's sound is registered with its own name as the key, loaded from
			// "Sounds/" followed by that name.
			soundPlayer.loadSound(weapons[i].sound, "Sounds/"+weapons[i].sound);
		}
	}

	public virtual void createPlayer() {
		//initialize variables
		int i;
		
		//load Player
		GameObject pObject = (GameObject)Instantiate(Resources.Load("Prefabs/player"));
		Player pInfo = (Player)pObject.GetComponent("Player");
		pInfo.soundPlayer = soundPlayer;
		// The player spawns at the origin on z=10 with 250 health. The fourth argument is false
		// here, while createEnemies passes true.
		pInfo.insertPlayerInfo(new Vector3(0,0,10), "Hero", 250 /*health*/, false, 0);
		
		// Bullets are created for all maxWeapon slots, but only slot 0 is equipped at the start.
		for(i=0; i<maxWeapon; i++) pInfo.createBullet(weapons[i], i);
		pInfo.equipWeapon(weapons[0], 0);
		
		Control cont = (Control)pObject.GetComponent("Control");
		cont.tileMap = this;
		Control.weapons = weapons;
		GUIText weaponName = (GUIText) GameObject.Find("weapon_name").GetComponent(typeof(GUIText));
		// The label shows weaponList[3], the last equipped slot, not slot 0 which was just
		// equipped.
		weaponName.text = permanentVariable.weaponManager.weapon[weaponList[3]].weaponNick;
	}
	
	/// <summary>
	/// Removes the whole enemy pool. It zeros enemyTotal first so that no spawn is left pending for
	/// this wave.
	/// </summary>
	public virtual void clearEnemies() {
		int i;
		Player eInfo = null;
		for(i=0; i<enemyTotal.Length; i++)
			enemyTotal[i] = 0;
		//running out of enemies correct a bug that means when running out of an enemy it crash
		for(i=0; i<enemyList.Length; i++) {
			eInfo = (Player)enemyList[i].GetComponent("Player");
			Destroy(eInfo);
			// Destroy takes effect at the end of the frame, so each object is untagged first and
			// stops carrying its tag for the rest of this frame.
			enemyList[i].tag = "Untagged";
			Destroy(enemyList[i]);
		}
	}
	
	/// <summary>
	/// Builds the next wave if the level has one; otherwise it marks the game as ended and won.
	/// </summary>
	public virtual void createEnemies() {
		if(enemyWave < permanentVariable.enemyManager.enemy[level-1].wave) {
			//initialize variables
			int i;
			Player eInfo = null;
			//split a string xx,xx,xx,xx,xx,xx,xx
			//even: enemyID odd: quantity
			string[] totalTypes = permanentVariable.enemyManager.enemy[level-1].enemyType[enemyWave].Split(",".ToCharArray());
			//get the number of types
			int totalTypeOfEnemy = totalTypes.Length/2;
			//get the index for the enemy as well as the quantity
			int[] enemyIndex = new int[totalTypeOfEnemy];
			enemyTotal = new int[totalTypeOfEnemy];
			totalEnemies = 0;
			for(i=0; i<totalTypeOfEnemy; i++) {
				enemyIndex[i] = permanentVariable.getEnemyIndexById(int.Parse(totalTypes[i*2]));
				enemyTotal[i] = int.Parse(totalTypes[i*2+1]);
				totalEnemies += enemyTotal[i];
			}
			
			// Ten objects per type are made whatever the quantity. So at most ten of one type are
			// alive at once, while the quantity counts total spawns over the wave.
			enemyList = new GameObject[totalTypeOfEnemy*10];
			for(i=0; i<enemyList.Length; i++) {
				// i/10 maps entries 0 to 9 to type 0, entries 10 to 19 to type 1, and so on.
				int index = enemyIndex[i/10];
				enemyList[i] = (GameObject)Instantiate(Resources.Load("Prefabs/" + permanentVariable.enemyData[index].prefab));
				eInfo = (Player)enemyList[i].GetComponent("Player");
				eInfo.insertPlayerInfo(new Vector3(0,0,10), permanentVariable.enemyData[index].name, permanentVariable.enemyData[index].health, true, 0);
				eInfo.activateAI(permanentVariable.enemyData[index].damage, permanentVariable.enemyData[index].moveSpeed, permanentVariable.enemyData[index].attackSpeed, permanentVariable.enemyData[index].givecr, permanentVariable.enemyData[index].givexp, permanentVariable.enemyData[index].stun);
			}
			
			// Clearing every slot to -1 lets Update treat all slots as free for the new wave.
			for(i=0; i<maxEnemySpawn; i++)
				enemy[i] = -1;
			// Skipped for the first wave, which Start builds before createPlayer runs.
			if(enemyWave > 0)
				Control.playerInfo.resetEnemy();
				
			enemyWave++;
			Control.enemyKilled = 0;
		}
		else {
			// Every wave of this level is used up, so the game ends and gameLose is false.
			Control.gameEnd = true;
			Control.gameLose = false;
		}
			
	}
	
	/// <summary>
	/// Pre-builds MAX_BLOOD_EFFECTS small and big blood effects and MAX_DEAD_EFFECTS small and big
	/// dead effects, each with a started Effect. bloodEffect and deadEffect start empty and are
	/// filled with whichever pooled object is in use.
	/// </summary>
	public virtual void createBloodEffect() {
		int i;
		Effect effect = null;
		
		bloodEffect = new GameObject[Constants.MAX_BLOOD_EFFECTS];
		smallBloodEffect = new GameObject[Constants.MAX_BLOOD_EFFECTS];
		bigBloodEffect = new GameObject[Constants.MAX_BLOOD_EFFECTS];
		for(i=0; i<Constants.MAX_BLOOD_EFFECTS; i++) {
			//small blood
			smallBloodEffect[i] = (GameObject)Instantiate(Resources.Load("Effects/pfx/bloodsmall"));
			effect = (Effect)smallBloodEffect[i].AddComponent("Effect");
			effect.start();
			//big blood
			bigBloodEffect[i] = (GameObject)Instantiate(Resources.Load("Effects/pfx/bloodbig"));
			effect = (Effect)bigBloodEffect[i].AddComponent("Effect");
			effect.start();
		}
		
		deadEffect = new GameObject[Constants.MAX_DEAD_EFFECTS];
		smallDeadEffect = new GameObject[Constants.MAX_DEAD_EFFECTS];
		bigDeadEffect = new GameObject[Constants.MAX_DEAD_EFFECTS];
		for(i=0; i<Constants.MAX_DEAD_EFFECTS; i++) {
			//small blood
			smallDeadEffect[i] = (GameObject)Instantiate(Resources.Load("Effects/pfx/bloodngibsSmall"));
			effect = (Effect)smallDeadEffect[i].AddComponent("Effect");
			effect.start();
			//big blood
			bigDeadEffect[i] = (GameObject)Instantiate(Resources.Load("Effects/pfx/bloodngibs"));
			effect = (Effect)bigDeadEffect[i].AddComponent("Effect");
			effect.start();
		}
	}
	
	/// <summary>
	/// Plays the first ready pooled dead effect for the tag at the given position, on z=-5, and
	/// records it in deadEffect[index]. "player", unknown tags and an exhausted pool play nothing.
	/// index must be below MAX_DEAD_EFFECTS.
	/// </summary>
	public static void DeadEffect(string tag, int index, Vector2 position) {
		int i;
		Effect effect = null;
		switch(tag) {
			case "player" :
				break;
			case "smallEnemy" :
				for(i=0; i<Constants.MAX_DEAD_EFFECTS; i++) {
					effect = (Effect)smallDeadEffect[i].GetComponent("Effect");
					if(effect.ready) {
						deadEffect[index] = smallDeadEffect[i];
						effect.reset(new Vector3(position.x, position.y, -5));
						break;
					}
				}
				break;
			case "bigEnemy" :
				for(i=0; i<Constants.MAX_DEAD_EFFECTS; i++) {
					effect = (Effect)bigDeadEffect[i].GetComponent("Effect");
					if(effect.ready) {
						deadEffect[index] = bigDeadEffect[i];
						effect.reset(new Vector3(position.x, position.y, -5));
						break;
					}
				}
				break;
		}
	}
	
	public static void BloodEffect(string tag, int index, Vector2 position) {
		int i;
		Effect effect = null;
		switch(tag) {
			// "player" falls through to the small blood pool. As in DeadEffect, only the first
			// ready effect is used, and index must be below MAX_BLOOD_EFFECTS.
			case "player" :
			case "smallEnemy" :
				for(i=0; i<Constants.MAX_BLOOD_EFFECTS; i++) {
					effect = (Effect)smallBloodEffect[i].GetComponent("Effect");
					if(effect.ready) {
						bloodEffect[index] = smallBloodEffect[i];
						effect.reset(new Vector3(position.x, position.y, -5));
						break;
					}
				}
				break;
			case "bigEnemy" :
				for(i=0; i<Constants.MAX_BLOOD_EFFECTS; i++) {
					effect = (Effect)bigBloodEffect[i].GetComponent("Effect");
					if(effect.ready) {
						bloodEffect[index] = bigBloodEffect[i];
						effect.reset(new Vector3(position.x, position.y, -5));
						break;
					}
				}
				break;
		}
	}

	/// <summary>
	/// 0 to 19 (and negatives) give type 0, 20 to 24 give type 1, and 25 and up give type 2.
	/// </summary>
	public virtual int getEnemyType(int enemyNo) {
		if(enemyNo < 20)
			return 0;
		else if(enemyNo < 25)
			return 1;
		else
			return 2;
	}

	/// <summary>
	/// Only one tile object is instantiated, so each pass moves that same object. It ends at the
	/// last cell, row 5 column 11, with frame 0, because new int arrays are zero-filled. The local
	/// map hides the map field.
	/// </summary>
	public virtual void renderMapTiles() {
		Object tilePrefab = Resources.Load("Prefabs/Tile0");
		int[][] map =  new int[][] {new int[12], new int[12], new int[12], new int[12], new int[12], new int[12]};
		GameObject tile = (GameObject)Instantiate(tilePrefab);

		for(int row = 0; row < map.Length; row++) {
			for(int col = 0; col < map[row].Length; col++) {
				// Each cell's center sits half a tile in from startX and startY. Columns go right,
				// and rows go down as y decreases.
				tile.transform.position = new Vector3(Constants.startX+tile.transform.localScale.x/2+col*tile.transform.localScale.x, Constants.startY-tile.transform.localScale.y/2-row*tile.transform.localScale.y, 0.0f);
				OTSprite sprite = (OTSprite)tile.GetComponent("OTSprite");
				sprite._frameIndex = map[row][col];
			}
		}
	}
		
	/// <summary>
	/// Reads "Maps/Stage&lt;level&gt;". The first line gives the size; each later line gives one
	/// map row of comma-separated frame numbers.
	/// </summary>
	public virtual void loadMapData() {
		TextAsset txt = null;
		
		txt = (TextAsset)Resources.Load("Maps/Stage" + level, typeof(TextAsset));
        StringReader reader = new StringReader(txt.text);
        mapData = reader.ReadToEnd();
		reader.Close();
		string[] lines = mapData.Split('\n');
		
		int i = 0;
		string[] splits = null;
		foreach(string line in lines) {
			// The first empty line ends parsing, so anything after a blank line is ignored.
			if(!line.Equals(String.Empty)) {
				if(i == 0) {
					string[] map = line.Split(',');
					// The first number becomes mapCol, the count of data lines (the vertical
					// extent). The second becomes mapRow, the count of values per line (the
					// horizontal extent). For example, "6,12" gives map[6,12].
					mapCol = int.Parse(map[0]);
					mapRow = int.Parse(map[1]);
					this.map = new int[mapCol, mapRow];
				}
				else {
					splits = line.Split(',');
					for(int j=0; j<mapRow; j++)
						this.map[i-1, j] = int.Parse(splits[j]);
				}
				i++;
			}
			else {
				break;
			}
		}
	}
	
	/// <summary>
	/// Resets scroll state, picks the theme prefab, loads the map data and lays out the 5x5 tile
	/// grid showing the map's top-left corner. The map must be at least 5x5.
	/// </summary>
	public virtual void createMap() {
		//create variables
		int i;
		int j;
		
		playerToMoveX = 0;
		playerToMoveY = 0;
		
		mapMoveX = 0;
		mapMoveY = 0;
		
		Object mapPrefab = Resources.Load("Prefabs/map/MapSnow");
		// Themes change every 12 levels. Levels above 60 keep the MapSnow prefab loaded as the
		// default.
		if(level <= 12)
			mapPrefab = Resources.Load("Prefabs/map/MapSnow");
		else if(level <= 24)
			mapPrefab = Resources.Load("Prefabs/map/MapDesert");
		else if(level <= 36)
			mapPrefab = Resources.Load("Prefabs/map/MapSwamp");
		else if(level <= 48)
			mapPrefab = Resources.Load("Prefabs/map/MapLava");
		else if(level <= 60)
			mapPrefab = Resources.Load("Prefabs/map/MapAlien");
		
		loadMapData();
		
		int count = 0;
		OTSprite sprite = null;
		for(i=0; i<maxTiles; i++) {
			tiles[i].tile = (GameObject) Instantiate(mapPrefab);
			sprite = (OTSprite)tiles[i].tile.GetComponent("OTSprite");
			sprite._size = new Vector2(tileScale, tileScale);
			Vector3 scale = tiles[i].tile.transform.localScale;
			scale.x = tileScale;
			scale.y = tileScale;
			tiles[i].tile.transform.localScale = scale;
			tiles[i].occupied = true;
		}
		
		// mapStartX and mapStartY are the center of the top-left tile, and every other tile
		// position is derived from them.
		mapStartX = (int) (Constants.startX + tiles[0].tile.transform.localScale.x/2);
		mapStartY = (int) (Constants.startY - tiles[0].tile.transform.localScale.y/2);
		tileWidth = (int) tiles[0].tile.transform.localScale.x;
		tileHeight = (int) tiles[0].tile.transform.localScale.y;
		
		for(i=0; i<=maxTileCol; i++)
			for(j=0; j<=maxTileRow; j++)
				screenMap[i,j] = -1;

		sprite = null;
		// Tiles are numbered row by row, so cell [i,j] holds tile i*5+j. For example, cell [1,2]
		// holds tile 7 at mapStartX+2*tileWidth and mapStartY-tileHeight, showing map[1,2].
		for(i=0; i<=maxTileCol; i++) {
			for(j=0; j<=maxTileRow; j++) {
				tiles[count].actualPosX = mapStartX+j*tileWidth;
				tiles[count].actualPosY = mapStartY-i*tileHeight;
				tiles[count].tile.transform.position = new Vector3(Mathf.FloorToInt(tiles[count].actualPosX), Mathf.FloorToInt(tiles[count].actualPosY), 0);
				sprite = (OTSprite) tiles[count].tile.GetComponent("OTSprite");
				sprite._frameIndex = map[i, j];
				screenMap[i,j] = count;
				count++;
			}
		}
	}
	
	/// <summary>
	/// Requests add up until Update applies them, so several calls in one frame scroll by their
	/// sum.
	/// </summary>
	public virtual void updateMove(float moveX, float moveY) {
		mapToMoveX += moveX;
		mapToMoveY += moveY;
	}
	
	/// <summary>
	/// Clamps the scroll offset to the map edges, sends clamped movement to playerToMove, then
	/// re-frames and repositions every tile from the new offset.
	/// </summary>
	public virtual void updateMap(float moveX, float moveY) {
		// The cast truncates toward zero, so the fraction of each step is dropped. For example,
		// mapMoveX 10 plus 2.7 gives 12.
		mapMoveX = (int)(mapMoveX + moveX);
		mapMoveY = (int)(mapMoveY + moveY);
		
		// Past the left edge the map stays at 0 and the player takes the movement, down to
		// -screenWidth/2.
		if(mapMoveX < 0) {
			playerToMoveX += moveX;
			if(playerToMoveX < -Constants.screenWidth/2)
				playerToMoveX = -Constants.screenWidth/2;
			mapMoveX = 0;
		}
		else if(mapMoveX+Constants.screenWidth > this.mapRow*tileScale) {
			playerToMoveX += moveX;
			if(playerToMoveX > Constants.screenWidth/2)
				playerToMoveX = Constants.screenWidth/2;
			mapMoveX = this.mapRow*tileScale-Constants.screenWidth;
		}
		
		// Y works the same way with the sign flipped. 0 is the top, and the bottom limit is
		// screenHeight - mapCol*tileScale. For example, mapCol 6, tileScale 256 and height 480
		// give -1056.
		if(mapMoveY > 0) {
			playerToMoveY += moveY;
			if(playerToMoveY > Constants.screenHeight/2)
				playerToMoveY = Constants.screenHeight/2;
			mapMoveY = 0;
		}
		else if(-mapMoveY+Constants.screenHeight > this.mapCol*tileScale) {
			playerToMoveY += moveY;
			if(playerToMoveY < -Constants.screenHeight/2)
				playerToMoveY = -Constants.screenHeight/2;
			mapMoveY = -(this.mapCol*tileScale)+Constants.screenHeight;
		}
		
		int i;
		int j;
		
		// This splits the offset into a whole tile and a remainder. For example, mapMoveX 600 with
		// tileScale 256 gives col 2 and offX 88. mapMoveY -300 gives row 1 and offY -44, so tiles
		// are shifted up 44 px.
		int col = mapMoveX/tileScale;
		int row = -mapMoveY/tileScale;
		
		float offX = mapMoveX%tileScale;
		float offY = mapMoveY%tileScale;
		
		float mapX = Constants.startX+tileScale/2;
		float mapY = Constants.startY-tileScale/2;
		
		OTSprite sprite = null;
		int num;
		
		// num uses the same row-by-row numbering as createMap, so this method addresses tiles
		// directly and does not read screenMap.
		for(i=0; i<=maxTileCol; i++) {
			for (j=0; j<=maxTileRow; j++) {
				num = i*(maxTileRow+1)+j;
				sprite = (OTSprite) tiles[num].tile.GetComponent("OTSprite");
				// Cells that would fall past the map's right or bottom edge keep their old frame
				// and position and only get _depth 1. Cells inside the map get _depth 0.
				if(row+i < mapCol && col+j < mapRow){
					sprite._frameIndex = map[row+i, col+j];
					setPositionX(tiles[num].tile.transform, mapX-offX+j*tileScale);
					setPositionY(tiles[num].tile.transform, mapY-offY-i*tileScale);
					sprite._depth = 0;
				}
				else
					sprite._depth = 1;
			}
		}
	}
	
	/// <summary>
	/// Transform.position returns a copy, so the vector is edited and then assigned back.
	/// </summary>
	private static void setPositionX(Transform target, float x) {
		Vector3 position = target.position;
		position.x = x;
		target.position = position;
	}
	
	private static void setPositionY(Transform target, float y) {
		Vector3 position = target.position;
		position.y = y;
		target.position = position;
	}
	
	/// <summary>
	/// An incremental scroll that changes frames only on tiles wrapping from one edge to the other
	/// and builds their new grid cells in tempMap. Sub-tile leftovers stay in moveX and moveY. It
	/// returns {true,true} when both axes are blocked; otherwise it returns null and adds any
	/// blocked axis's movement to playerToMove.
	/// </summary>
	public virtual bool[] updateMap2(float moveX, float moveY) {
		float moveLeft = moveX+this.moveX;
		float moveUp = moveY+this.moveY;
		
		int i;
		int j;
		int rowUsed;
		int colUsed;
		int num;
		float offX;
		float offY;
		OTSprite sprite = null;
		
		float actualPosX;
		float actualPosY;
		
		float rightBound = tileWidth+moveX+this.moveX;
		float upBound = tileHeight+moveY+this.moveY;
		
		actualPosX = mapMoveX;
		actualPosY = mapMoveY;
		
		actualPosX += moveX;
		actualPosY += moveY;
		
		// tempMap starts as all -1 and receives each tile's new grid cell; it then replaces
		// screenMap.
		int[,] tempMap = new int[maxTileCol+1, maxTileRow+1];
		for(i=0; i<=maxTileCol; i++)
			for(j=0; j<=maxTileRow; j++)
				tempMap[i,j] = -1;
		
		bool merge = false;
		bool blockedX = false;
		bool blockedY = false;
				
		//up down
		float usedTemp;
		if(moveX != 0) {
			for(i=0; i<=maxTileCol; i++) {
				for(j=0; j<=maxTileRow; j++) {
					if(!(blockedX && blockedY)) {
						if(!blockedX) {
							// moveLeft is the total travel into the current tile. Column j has
							// fully left the screen once it reaches (j+1) tile widths.
							if(moveX > 0) { //move right
								moveLeft = this.moveX+moveX;
								// For example, with 256 px tiles, 200 px already moved and a 100
								// px step, moveLeft is 300. Column 0 wraps to the right edge at
								// cell 4-1+0+1 = 4, and column 1 shifts to cell 0.
								if(moveLeft >= (j+1)*tileWidth) {//then total move is more then 1 tile
									colUsed = (int)(actualPosX/tileWidth);//which column number was used
									rowUsed = -mapMoveY/tileHeight;
									// The row is clamped so that the five rows read, rowUsed to
									// rowUsed+4, stay inside the map.
									if(rowUsed+maxTileCol > mapCol-1)
										rowUsed = mapCol-1-maxTileCol;

									// No map column exists beyond the right edge, so the axis is
									// marked blocked and the tile is left alone.
									if(colUsed+maxTileRow+j >= mapRow) {
										blockedX = true;
										continue;//if error then no need to change the map
									}
									sprite = (OTSprite)tiles[screenMap[i,j]].tile.GetComponent("OTSprite");
									sprite._frameIndex = map[rowUsed+i, colUsed+maxTileRow+j];
									num = (int)(moveLeft/tileWidth);//how much is totally moved
									colUsed = maxTileRow-num+(j+1);//num+1, +1 because the column count starts with 0
									tempMap[i, colUsed] = screenMap[i,j];
									usedTemp = actualPosX%tileWidth;
									tiles[screenMap[i,j]].actualPosX = mapStartX+(maxTileRow+j)*tileWidth-usedTemp;
									setPositionX(tiles[screenMap[i,j]].tile.transform, Mathf.FloorToInt(tiles[screenMap[i,j]].actualPosX));
									merge = true;
								}
								else {
									// Tiles that do not wrap only shift left by num cells, and
									// every tile moves by -moveX.
									if(moveLeft >= tileWidth) {
										num = (int)(moveLeft/tileWidth);
										colUsed = j-num;
										tempMap[i, colUsed] = screenMap[i,j];
									}
									tiles[screenMap[i,j]].actualPosX = tiles[screenMap[i,j]].actualPosX-moveX;
									setPositionX(tiles[screenMap[i,j]].tile.transform, Mathf.FloorToInt(tiles[screenMap[i,j]].actualPosX));
								}
							}
							else if(moveX < 0) {//move left
								// For leftward moves the travel is measured from the right side of
								// the tile, so column 4 leaves first, at one tile width, and wraps
								// to cell num-1 on the left.
								moveLeft = tileWidth-this.moveX+-moveX;//passing out of a part of map that updated before
								if(moveLeft >= (maxTileRow+1-j)*tileWidth) {
									colUsed = (int)(actualPosX/tileWidth+1);
									rowUsed = -mapMoveY/tileHeight;
									if(rowUsed+maxTileCol > mapCol-1)
										rowUsed = mapCol-1-maxTileCol;
									if(colUsed-1 < 0) {//not enough space to update the map -- effect
										blockedX = true;
										continue;//if error then no need to change the map
									}
									sprite = (OTSprite)tiles[screenMap[i,j]].tile.GetComponent("OTSprite");
									sprite._frameIndex = map[rowUsed+i, colUsed-1];
									num = (int)(moveLeft/tileWidth);
									colUsed = num-1;
									tempMap[i, colUsed] = screenMap[i,j];
									usedTemp = actualPosX%tileWidth;
									tiles[screenMap[i,j]].actualPosX = mapStartX-usedTemp;
									setPositionX(tiles[screenMap[i,j]].tile.transform, Mathf.FloorToInt(tiles[screenMap[i,j]].actualPosX));
									merge = true;
								}
								else {
									if(moveLeft>=tileWidth) {
										colUsed = (int)(actualPosX/tileHeight+1);
										if(colUsed-1 < 0) {
											blockedX = true;
											continue;
										}
										num = (int)(moveLeft/tileWidth);
										colUsed = j+num;
										tempMap[i, colUsed] = screenMap[i,j];
									}
									tiles[screenMap[i,j]].actualPosX = tiles[screenMap[i,j]].actualPosX-moveX;
									setPositionX(tiles[screenMap[i,j]].tile.transform, Mathf.FloorToInt(tiles[screenMap[i,j]].actualPosX));
								}
								// This turns the left-side measure back into the right-side one
								// used by moveX. For example, moveX 44 and a -100 step give
								// 256-44+100 = 312, then 256-56 = 200, which matches 44-100
								// wrapped into 0..255.
								moveLeft = tileWidth-moveLeft%tileWidth;//passing out of a part of map that updated before
							}
						}
					}
				}//inner for loop
			}
			// The offset and leftover are committed only if the axis was not blocked.
			if(!blockedX) {
				mapMoveX = (int)actualPosX;
				this.moveX = moveLeft%tileWidth;
			}
			// The horizontal result is copied into screenMap and tempMap is cleared, so the
			// vertical pass starts from the updated layout.
			if(merge) {
				for(i=0; i<=maxTileCol; i++) {
					for(j=0; j<=maxTileRow; j++) {
						screenMap[i,j] = tempMap[i,j];
						tempMap[i,j] = -1;
					}
				}
				merge = false;
			}
		}
		
		if(moveY != 0) {
			for(i=0; i<=maxTileCol; i++) {
				for(j=0; j<=maxTileRow; j++) {
					if(!blockedY) {
						// As with leftward moves, travel is measured from the tile's far side. Row
						// 4 leaves first and wraps to the top, showing map row rowUsed-1.
						if(moveY > 0) {//move up
							moveUp = tileHeight-this.moveY+moveY;
							if(moveUp >= (maxTileCol+1-i)*tileHeight) {//move > 1 tile
								colUsed = (int)(actualPosX/tileWidth);
								rowUsed = (int)(-actualPosY/tileHeight+1);
								if(colUsed+maxTileRow > mapRow-1)
									colUsed = mapRow-1-maxTileRow;

								if(rowUsed-1 < 0) {
									blockedY = true;
									continue;
								}
								
								sprite = (OTSprite)tiles[screenMap[i,j]].tile.GetComponent("OTSprite");
								sprite._frameIndex = map[rowUsed-1, colUsed+j];
								num = (int)(moveUp/tileHeight);
								rowUsed = num-1;
								tempMap[rowUsed, j] = screenMap[i,j];
								usedTemp = actualPosY%tileHeight;//numbers over tiles
								tiles[screenMap[i,j]].actualPosY = mapStartY-usedTemp;
								setPositionY(tiles[screenMap[i,j]].tile.transform, Mathf.FloorToInt(tiles[screenMap[i,j]].actualPosY));
								merge = true;
							}
							else {
								if(moveUp >= tileHeight) {
									rowUsed = (int)(-actualPosY/tileHeight+1);
									if(rowUsed-1 < 0) {
										blockedY = true;
										continue;
									}
									num = (int)(moveUp/tileHeight);
									rowUsed = i+num;
									tempMap[rowUsed, j] = screenMap[i,j];
								}
								tiles[screenMap[i,j]].actualPosY = tiles[screenMap[i,j]].actualPosY-moveY;
								setPositionY(tiles[screenMap[i,j]].tile.transform, Mathf.FloorToInt(tiles[screenMap[i,j]].actualPosY));
							}
							moveUp = tileHeight-moveUp%tileHeight;
						}
						else if(moveY < 0) { //move down
							// moveUp is the travel down into the tile. Row i wraps to the bottom
							// once it reaches (i+1) tile heights, showing map row rowUsed+4+i.
							moveUp = this.moveY+-moveY;
							if(moveUp >= (i+1)*tileHeight) {
								colUsed = (int)(actualPosX/tileWidth);
								rowUsed = (int)(-actualPosY/tileHeight);
								if(colUsed+maxTileRow > mapRow-1)
									colUsed = mapRow-1-maxTileRow;

								// No map row exists below the bottom edge, so vertical movement is
								// blocked for the rest of this call.
								if(rowUsed+maxTileCol+i >= mapCol) {
									blockedY = true;
									continue;
								}
								else {
									sprite = (OTSprite)tiles[screenMap[i,j]].tile.GetComponent("OTSprite");
									sprite._frameIndex = map[rowUsed+maxTileCol+i, colUsed+j];
									num = (int)(moveUp/tileHeight);
									rowUsed = maxTileCol-num+(i+1);
									tempMap[rowUsed, j] = screenMap[i,j];
									usedTemp = actualPosY%tileHeight;
									tiles[screenMap[i,j]].actualPosY = mapStartY-(maxTileCol+i)*tileHeight-usedTemp;
									setPositionY(tiles[screenMap[i,j]].tile.transform, Mathf.FloorToInt(tiles[screenMap[i,j]].actualPosY));
									merge = true;
								}
							}
							else {
								if(moveUp >= tileHeight) {
									num = (int)(moveUp/tileHeight);
									rowUsed = i-num;
									tempMap[rowUsed, j] = screenMap[i,j];
								}
								tiles[screenMap[i,j]].actualPosY = tiles[screenMap[i,j]].actualPosY-moveY;
								setPositionY(tiles[screenMap[i,j]].tile.transform, Mathf.FloorToInt(tiles[screenMap[i,j]].actualPosY));
							}
						}
					}
				}
			}
			// When both axes are blocked it returns early, before the merge and the playerToMove
			// updates below.
			if(blockedX && blockedY) {
				return new bool[] {blockedX, blockedY};
			}
			else {
				if(!blockedY) {
					mapMoveY = (int)actualPosY;
					this.moveY = moveUp%tileHeight;
				}
			}
				
		}
		// This assignment shares the array rather than copying it, so screenMap and tempMap refer
		// to the same array afterwards.
		if(merge)
			screenMap = tempMap;
		if(blockedX)
			playerToMoveX += moveX;
		if(blockedY)
			playerToMoveY += moveY;
		return null;
	}
	
	// Update is called once per frame
	public virtual void Update () {
		//avoid lag
		if(!Control.gameEnd && !Control.pauseGame) {
			//need to change map?
			if(mapToMoveX != 0 || mapToMoveY != 0) {
				// Applies this frame's accumulated scroll once, then clears it for the next frame.
				updateMap(mapToMoveX, mapToMoveY);
				mapToMoveX = 0;
				mapToMoveY = 0;
			}
			
			//spawn enemies
			if(Control.gameStart && enemySpawnTime != Time.realtimeSinceStartup && (Time.realtimeSinceStartup - enemySpawnTime) > 1.0f) {
				enemySpawnTime = Time.realtimeSinceStartup;
				Player eInfo = null;
				int spawnPos;
				MeshRenderer mR = null;
				
				int i;
				int j;

				int rand;
				int temp;
				
				temp = 0;
				// enemyTotal holds the spawns left per type, so this sum is what remains of the
				// wave.
				for(i=0; i<enemyTotal.Length; i++)
					temp += enemyTotal[i];
				
				if(temp > 0) {
					spawnPos = -1;
					// A slot is free if it was never used, or if its enemy has no MeshRenderer or
					// a disabled one. The first free slot is taken.
					for(i=0; i<maxEnemySpawn; i++){
						//if this was never used before then it will be -1
						if(enemy[i] == -1) {
							spawnPos = i;
							break;
						}
						mR = (MeshRenderer) enemyList[enemy[i]].GetComponent(typeof(MeshRenderer));
						if(mR == null) {
							spawnPos = i;
							break;
						}
						//!mR.enabled means not rendering means died
						if(!mR.enabled) {
							spawnPos = i;
							break;
						}
					}
					if(spawnPos >= 0) {
						// This always ends, because the remaining sum above is positive, so some
						// type still has quantity left.
						while(true) { //choose which type of enemy to use
							rand = Random.Range(0, enemyTotal.Length);
							if(enemyTotal[rand] == 0)
								continue;
							else
								break;
						}
						temp = -1;
						// Only the ten pooled objects of the chosen type are searched. If all ten
						// are still showing, nothing spawns this second and enemyTotal is not
						// decreased.
						for(i=0; i<10; i++) {
							mR = (MeshRenderer) enemyList[i+rand*10].GetComponent(typeof(MeshRenderer));
							if(mR == null) {
								temp = i+rand*10;
								break;
							}
							//!mR.enabled means not rendering means died
							if(!mR.enabled) {
								temp = i+rand*10;
								break;
							}
						}
						
						if(temp >= 0) {//if there is an enemy available
							enemyTotal[rand]--;
							enemy[spawnPos] = temp;
							eInfo = (Player) enemyList[temp].GetComponent("Player");
							// Integer Random.Range excludes its max, so x is in -350..349 and y in
							// -180..179, at z=10.
							eInfo.resetPlayer(new Vector3(Random.Range(-350, 350), Random.Range(-180, 180), 10));
							eInfo.setIndicator(spawnPos);
						}
					}
				}
				else {//spawn enemy fail
					// Every enemy of the wave has spawned, so the wave is over once no slot's
					// enemy is still rendering.
					bool condition = false; //no enemy would set this to true
					for(i=0; i<maxEnemySpawn; i++) {
						if(enemy[i] >= 0) {
							mR = (MeshRenderer) enemyList[enemy[i]].GetComponent(typeof(MeshRenderer));
							if(mR.enabled) {
								condition = true;
								break;
							}
						}
					}
					if(!condition) {//no enemy
						clearEnemies();
						createEnemies();//enemyWave, level are the same as before(can't use static variable since destory does not destroys static)
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns false if the rect overlaps any obstacle placed before index, testing only corners.
	/// Later entries and null entries are ignored.
	/// </summary>
	public virtual bool isValidSpawnPosition(int index, Rect rect) {
		int i;
		int length = obstacleInfo.Length;
		if(index < length)
			length = index;
		for(i=0; i<length; i++) {
			//check four corner of the public object
			if(obstacleInfo[i] != null) {
				// Corners are taken with y as the top edge and y minus height as the bottom. The
				// candidate's corners are checked inside each earlier rect, then each earlier
				// rect's corners inside the candidate.
				if(obstacleInfo[i].rect.Contains(new Vector2(rect.x, rect.y)) || obstacleInfo[i].rect.Contains(new Vector2(rect.x+rect.width, rect.y)) || obstacleInfo[i].rect.Contains(new Vector2(rect.x, rect.y-rect.height)) || obstacleInfo[i].rect.Contains(new Vector2(rect.x+rect.width, rect.y-rect.height)))
					return false;
				if(rect.Contains(new Vector2(obstacleInfo[i].rect.x, obstacleInfo[i].rect.y)) || rect.Contains(new Vector2(obstacleInfo[i].rect.x+obstacleInfo[i].rect.width, obstacleInfo[i].rect.y)) || rect.Contains(new Vector2(obstacleInfo[i].rect.x, obstacleInfo[i].rect.y-obstacleInfo[i].rect.height)) || rect.Contains(new Vector2(obstacleInfo[i].rect.x+obstacleInfo[i].rect.width, obstacleInfo[i].rect.y-obstacleInfo[i].rect.height)))
					return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Draws random indices 0 to 29 until it finds one whose renderer is disabled. This needs
	/// enemyList to have at least 30 entries and at least one of them disabled before it can
	/// return.
	/// </summary>
	public virtual int spawnEnemy() {
		int rand = Random.Range(0, 30);
		MeshRenderer mR = (MeshRenderer) enemyList[rand].GetComponent(typeof(MeshRenderer));
		while(mR.enabled == true) {
			rand = Random.Range(0, 30);
			mR = (MeshRenderer) enemyList[rand].GetComponent(typeof(MeshRenderer));
		}
		
		return rand;
	}
}
