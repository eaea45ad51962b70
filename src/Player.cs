/*
 * Drives both the hero and the enemies from one component, with isAI choosing which half of each
 * method runs. insertPlayerInfo must run first: it caches the sprite, rigidbody, collider and
 * renderer, and builds either the hero's HUD and the weaponBullet pool, or a per-enemy health bar.
 * For the hero, createBullet fills one pool row per weapon slot, equipWeapon picks the slot, and
 * weaponShoot fires the first idle projectile in that row. Each physics step FixedUpdate shifts
 * the body by changes in the MapTiles scroll values, then handles AI movement, death and respawn,
 * regen, HUD animation and the invulnerability blink. Enemies deal contact damage in
 * OnCollisionEnter by calling OnDamage on the Player they touch.
 */
using UnityEngine;

[System.Serializable]
public partial class Player : MonoBehaviour 
{
	/// <summary>
	/// Fetched in insertPlayerInfo; every clip named in anim or sprite is played through it.
	/// </summary>
	public OTAnimatingSprite otSprite;
	
	public bool isAI = false;
	public int health;
	public int maxHealth;
	public int regen;
	public int damage;
	public float attackSpeed;
	public int speed;
	/// <summary>
	/// Realtime of the last resetPlayer. An enemy neither moves nor attacks until 1 s after it.
	/// </summary>
	public float time = 0;
	/// <summary>
	/// Realtime of death, 0 while alive. changeSprite and performMelee do nothing while it is above
	/// 0.
	/// </summary>
	public float deadTime = 0;
	public Rigidbody rb;
	public string anim;
	public string sprite;
	/// <summary>
	/// Name of the clip last started by a looping playAnim or by playDirection, so calling them
	/// again each step does not restart it. Empty means the next play always restarts.
	/// </summary>
	public string prevAnim;
	/// <summary>
	/// Last sector from getDirection. -1 forces changeSprite to choose clips again on its next
	/// call.
	/// </summary>
	public int prevDirection;
	/// <summary>
	/// Last facing angle in radians, reused when a melee animation ends and when an enemy attacks
	/// on contact.
	/// </summary>
	public float radian;
	/// <summary>
	/// Realtime of an enemy's last contact attack. Neither another attack nor AIMove runs until
	/// attackSpeed seconds have passed.
	/// </summary>
	public float meleeAttackTime = 0;
	public WeaponObject weapon;
	public float regenTime = 0;
	public GUITexture healthBar;
	public int healthWidth;
	/// <summary>
	/// Width actually drawn, moved one pixel per FixedUpdate toward healthWidth so changes slide
	/// rather than jump.
	/// </summary>
	public int shownHealthWidth;
	public GUITexture weaponIcon;
	public float moveX;
	public float moveY;
	public float bloodEffectTime = 0;
	public float deadEffectTime = 0;
	public Transform _transform;
	public SoundPlayer soundPlayer;
	/// <summary>
	/// Realtime of the last shot sound, used to play at most one every 0.1 s.
	/// </summary>
	public float bulletSoundTime = 0;
	public AudioSource masterAudio;
	public object bloodEffectObject = null;
	public object deadEffectObject = null;
	/// <summary>
	/// Enemy velocity in units per second, recomputed once a second by AIMove and applied on every
	/// step between.
	/// </summary>
	public float speedX;
	public float speedY;
	/// <summary>
	/// Realtime of the last AIMove heading recalculation.
	/// </summary>
	public float AIMoveCalculationTime = 0;
	/// <summary>
	/// Realtime an enemy was last hit. It stays still until stun seconds after it.
	/// </summary>
	public float stunTime = 0;
	
	public int healthXPos;
	public int healthYPos;
	public int healthHeight;
	public int maxHealthWidth;
	
	/// <summary>
	/// Map offset seen at the last step. FixedUpdate compares it with the MapTiles values and moves
	/// the body by the difference.
	/// </summary>
	public Vector2 posOnMap;
	public float distance;
	
	public float stun;
	public float playerShootDirection;
	
	public BoxCollider boxCollider;
	public MeshRenderer meshRenderer;
	/// <summary>
	/// Each count is how many entries of a weaponBullet row createBullet filled for that weapon
	/// type, and how far weaponShoot scans that row for an idle projectile. The count is per type,
	/// not per slot.
	/// </summary>
	public int rifleBulletAmount;
	public GameObject[] rifleBullet;
	public int shotgunBulletAmount;
	public GameObject[] shotgunBullet;
	public int missileBulletAmount;
	public GameObject[] missileBullet;
	public int laserBulletAmount;
	public GameObject[] laserBullet;
	public int grenadeBulletAmount;
	public GameObject[] grenadeBullet;
	public int laser2BulletAmount;
	public GameObject[] laser2Bullet;
	public int rocketBulletAmount;
	public GameObject[] rocketBullet;
	public int grenade2BulletAmount;
	public GameObject[] grenade2Bullet;
	
	public GameObject shootEffect;
	public Effect shootEffectInfo;
	
	/// <summary>
	/// Projectile pool indexed [weapon slot, projectile]. insertPlayerInfo creates it for the hero
	/// only, as 3 slots of 30; the largest count createBullet uses is 26.
	/// </summary>
	public GameObject[,] weaponBullet;
	
	public GameObject[] smallEnemies;
	public GameObject[] bigEnemies;
	public Melee meleeScript;
	
	/// <summary>
	/// 0 idle, 1 requested by equipWeapon, 2 while updateSwitchAnimation slides the icon in.
	/// </summary>
	public int switchAnim = 0;
	public float switchAnimTime = 0;
	
	public GUIText weaponName;
	public GUIText weaponAmmo;
	
	/// <summary>
	/// Percentage removed from incoming damage in OnDamage.
	/// </summary>
	public int defense = 0;
	/// <summary>
	/// Extra lives. FixedUpdate spends one per hero death before ending the game.
	/// </summary>
	public int life = 0;
	public int cashBonus = 0;
	public int cash = 0;
	public int xp = 0;
	/// <summary>
	/// True only for a step in which the map scroll moved this body. The hero uses it to cut a
	/// melee animation short.
	/// </summary>
	public bool playerMove = false;
	
	public GUITexture enemyHp;
	/// <summary>
	/// Full width of the enemy health bar. OnDamage and FixedUpdate scale it by health / maxHealth.
	/// </summary>
	public int enemyHPBar;
	/// <summary>
	/// Realtime the enemy bar was last shown, 0 when hidden. FixedUpdate hides the bar after 2 s.
	/// </summary>
	public float enemyHpBarTimer = 0;
	/// <summary>
	/// Start of a 3 s invulnerable period, 0 when none. OnDamage ignores all hits while it is above
	/// 0.
	/// </summary>
	public float invulnerableTime = 0;
	/// <summary>
	/// Index into MapTiles.indicators of the arrow that points at this enemy when it is off screen.
	/// </summary>
	public int indicatorNo;
	public float indicatorTime = 0;
	
	/// <summary>
	/// Realtime the hero started a melee animation, 0 when none. FixedUpdate returns to the walk
	/// clip 1 s later.
	/// </summary>
	public float meleeAnimationTime = 0;
	/// <summary>
	/// Row of weaponBullet that weaponShoot draws from. It must match the weaponNo passed to
	/// createBullet.
	/// </summary>
	public int currentWeapon;
	
	/// <summary>
	/// One-time setup. Health becomes both current and maximum, so maxHealth must be nonzero before
	/// updateHealthBar or updateScale divide or compare with it.
	/// </summary>
	public virtual void insertPlayerInfo(Vector3 position, string name, int health, bool isAI, int regen)
	{
		transform.position = position;
		this.name = name;
		this.maxHealth = this.health = health;
		this.regen = regen;
		
		otSprite = (OTAnimatingSprite)GetComponent("OTAnimatingSprite");
		otSprite._depth = -1;
		otSprite._collisionSize = 10;
		
		// Must come after otSprite is fetched and maxHealth is set, because updateScale writes the
		// sprite size and reads maxHealth.
		updateScale();
		
		rb = (Rigidbody)GetComponent(typeof(Rigidbody));
		rb.useGravity = false;
		rb.isKinematic = false;
		boxCollider = (BoxCollider)GetComponent(typeof(BoxCollider));
		meshRenderer = (MeshRenderer)GetComponent(typeof(MeshRenderer));
		deadTime = 0;
		// -1 makes the first changeSprite pick a walk even when it faces up (direction 0).
		prevDirection = -1;

		this.isAI = isAI;
		
		if (!isAI)
		{
			// The hero's transform is moved directly by FixedUpdate from MapTiles.playerToMove, so
			// its rigidbody is fully frozen and physics cannot push it.
			rb.constraints = RigidbodyConstraints.FreezeAll;
		
			healthBar = (GUITexture)GameObject.Find("Health").GetComponent(typeof(GUITexture));
			// HUD metrics designed for an 800-wide screen and scaled by screen width, including
			// the vertical ones. For example, on a 1600-wide screen healthXPos is 442 and
			// maxHealthWidth is 256.
			healthXPos = 221 * Constants.screenWidth / 800;
			healthYPos = 5 * Constants.screenWidth / 800;
			healthHeight = 9 * Constants.screenWidth / 800;
			maxHealthWidth = 128 * Constants.screenWidth / 800;
			// Needs maxHealthWidth from the line above; otherwise healthWidth would come out as 0.
			updateHealthBar();
		
			weaponIcon = (GUITexture)GameObject.Find("Switch").GetComponent(typeof(GUITexture));
		
			// Cached for findTarget. resetEnemy queries them again when the set of enemies
			// changes.
			smallEnemies = GameObject.FindGameObjectsWithTag("smallEnemy");
			bigEnemies = GameObject.FindGameObjectsWithTag("bigEnemy");
			posOnMap = new Vector2(transform.position.x, transform.position.y);
			weaponName = (GUIText)GameObject.Find("nick").GetComponent(typeof(GUIText));
			weaponAmmo = (GUIText)GameObject.Find("ammo_no_text").GetComponent(typeof(GUIText));
			// Three weapon slots of 30 projectiles each. createBullet fills a row and weaponShoot
			// reads it.
			weaponBullet = new GameObject[3, 30];
			
			playerMove = false;
		}
		else
		{
			// Enemies start level with the current map scroll, so their first FixedUpdate does not
			// shift them.
			posOnMap = new Vector2(MapTiles.mapMoveX, MapTiles.mapMoveY);
			// Enemies stay hidden and cannot collide until resetPlayer enables the renderer and
			// collider.
			boxCollider.enabled = false;
			meshRenderer.enabled = false;
			
			// Each enemy gets its own health bar instance, hidden until OnDamage shows it.
			GameObject enemyObject = (GameObject)Instantiate(Resources.Load("Prefabs/EnemyHp"));
			enemyHpBarTimer = 0;
			enemyHp = (GUITexture)enemyObject.GetComponent(typeof(GUITexture));
			enemyHp.enabled = false;
			enemyHPBar = 50;
			// Only the size of this inset counts here, since OnDamage rewrites the position. On
			// 800x480 the bar is 50x2; on 1600x960 it is 100x4.
			enemyHp = updateUIPosition(0, 0, enemyHPBar, 2, enemyHp);
		}
		_transform = transform;
	}

	/// <summary>
	/// Converts a rectangle in the 800x480 design layout to screen pixels with integer division.
	/// For example, x = 360 on a 1024-wide screen gives 368640 / 800 = 460. It returns the same
	/// GUITexture so callers can assign it back.
	/// </summary>
	public virtual GUITexture updateUIPosition(int x, int y, int w, int h, GUITexture gui)
	{
		int posX = x * Constants.screenWidth / 800;
		int posY = y * Constants.screenHeight / 480;
		int sizeWidth = w * Constants.screenWidth / 800;
		int sizeHeight = h * Constants.screenHeight / 480;
		
		gui.pixelInset = new Rect(posX, posY, sizeWidth, sizeHeight);
		return gui;
	}
	
	/// <summary>
	/// The sprite size is localScale scaled to the screen, and bodies with maxHealth of 10000 or
	/// more are drawn 1.5 times larger. For example, a scale of 64 on an 800-wide screen gives 64,
	/// or 96 for such a body.
	/// </summary>
	public virtual void updateScale()
	{
		int width = (int)(gameObject.transform.localScale.x * Constants.screenWidth / 800);
		int height = (int)(gameObject.transform.localScale.y * Constants.screenHeight / 480);
		if (maxHealth >= 10000)
		{
			width = (int)(width * 1.5f);
			height = (int)(height * 1.5f);
		}
		otSprite._size = new Vector2(width, height);
	}

	/// <summary>
	/// Stores the slot that setIndicator() and FixedUpdate use in MapTiles.indicators.
	/// </summary>
	public virtual void setIndicator(int no) {
		indicatorNo = no;
	}
	
	/// <summary>
	/// Shows this enemy's indicator at the screen's edge toward it. World units are screen pixels
	/// centred on 0, so half the screen is added to get the GUI position (origin bottom-left), which
	/// is then kept inside the screen. For example, an enemy at (600, 0) on 800x480 puts a 50x50
	/// indicator at (750, 240).
	/// </summary>
	public virtual void setIndicator() {
		GUITexture indicator = MapTiles.indicators[indicatorNo];
		float x = transform.position.x + Constants.screenWidth / 2;
		float y = transform.position.y + Constants.screenHeight / 2;
		if (x < 0)
			x = 0;
		else if (x > Constants.screenWidth - indicator.pixelInset.width)
			x = Constants.screenWidth - indicator.pixelInset.width;
		if (y < 0)
			y = 0;
		else if (y > Constants.screenHeight - indicator.pixelInset.height)
			y = Constants.screenHeight - indicator.pixelInset.height;
		indicator.pixelInset = new Rect(x, y, indicator.pixelInset.width, indicator.pixelInset.height);
		indicator.enabled = true;
	}
	
	/// <summary>
	/// Sets current and maximum health together, so the body is also fully healed.
	/// </summary>
	public virtual void setHealth(int health) {
		maxHealth = this.health = health;
	}
	
	public virtual void setDefense(int def) {
		defense = def;
	}
	
	public virtual void setLife(int life) {
		this.life = life;
	}
	
	public virtual void setCashBonus(int bonus) {
		cashBonus = bonus;
	}
	
	public virtual void createMeleeEffect()
	{
		// Spawns a melee effect with a fixed damage of 60 and stores it in meleeScript, replacing
		// any earlier reference.
		GameObject meleeEffectClone = (GameObject)Instantiate(Resources.Load("Prefabs/melee"));
		meleeScript = (Melee)meleeEffectClone.GetComponent("Melee");
		meleeScript.SetMeleeAttack(60, "Effects/pfx/slash");
	}
	
	public virtual void createShootEffect(string effectPath)
	{
		// Destroys the previous muzzle effect and its Effect component before creating a new one,
		// so one exists per player at a time.
		if (shootEffect != null) {
			if (shootEffectInfo != null)
				Destroy(shootEffectInfo);
			Destroy(shootEffect);
		}
		shootEffect = (GameObject)Instantiate(Resources.Load(effectPath));
		shootEffectInfo = (Effect)shootEffect.AddComponent("Effect");
		// Started once here; weaponShoot later only calls reset on it at the muzzle.
		shootEffectInfo.start();
	}
	
	/// <summary>
	/// Fills row weaponNo of weaponBullet with projectiles for the weapon's type, and sets that
	/// type's count, which bounds weaponShoot's scan. Call it after insertPlayerInfo, which creates
	/// weaponBullet for the hero only, and before shooting from that slot. Each projectile is
	/// created at this body's position; weaponShoot repositions it on every shot.
	/// </summary>
	public virtual void createBullet(WeaponObject weapon, int weaponNo)
	{
		int i;
		Object bulletPrefab;
		Bullet bullet;
		Grenade grenade;
		Laser laser;
		int type = weapon.type;
		if (type == Constants.RIFLE)
		{
			bulletPrefab = Resources.Load(weapon.prefab);
			rifleBulletAmount = 15;
			for (i = 0; i < rifleBulletAmount; i++)
			{
				weaponBullet[weaponNo, i] = (GameObject)Instantiate(bulletPrefab);
				bullet = (Bullet)weaponBullet[weaponNo, i].GetComponent("Bullet");
				bullet.createBullet(_transform.position, 0, weapon.speed, 40, 10, weapon.damage, weapon.particle, null, false, false, false);
			}
		}
		else if (type == Constants.SHOTGUN)
		{
			bulletPrefab = Resources.Load(weapon.prefab);
			shotgunBulletAmount = 15;
			for (i = 0; i < shotgunBulletAmount; i++)
			{
				weaponBullet[weaponNo, i] = (GameObject)Instantiate(bulletPrefab);
				bullet = (Bullet)weaponBullet[weaponNo, i].GetComponent("Bullet");
				// Each shotgun pellet gets its own small variation. The integer Random.Range(-5,
				// 6) adds -5 to 5 to the speed, and the float range adds -0.05 to 0.05 to the
				// fifth argument around 0.2.
				bullet.createBullet(_transform.position, 0, weapon.speed + Random.Range(-5, 6), 20, 0.2f + Random.Range(-0.05f, 0.05f), weapon.damage, weapon.particle, null, false, false, false);
			}
		}
		else if (type == Constants.MISSILE)
		{
			bulletPrefab = Resources.Load(weapon.prefab);
			missileBulletAmount = 26;
			for (i = 0; i < missileBulletAmount; i++)
			{
				weaponBullet[weaponNo, i] = (GameObject)Instantiate(bulletPrefab);
				bullet = (Bullet)weaponBullet[weaponNo, i].GetComponent("Bullet");
				bullet.createBullet(_transform.position, 0, weapon.speed, 40, 10, weapon.damage, weapon.particle, null, false, false, false);

			}
		}
		else if (type == Constants.LASER)
		{
			bulletPrefab = Resources.Load(weapon.prefab);
			laserBulletAmount = 10;
			for (i = 0; i < laserBulletAmount; i++)
			{
				weaponBullet[weaponNo, i] = (GameObject)Instantiate(bulletPrefab);
				bullet = (Bullet)weaponBullet[weaponNo, i].GetComponent("Bullet");
				bullet.createBullet(_transform.position, 0, weapon.speed, 50, 10, weapon.damage, weapon.particle, null, true, true, false);
			}
		}
		else if (type == Constants.GRENADE)
		{
			bulletPrefab = Resources.Load(weapon.prefab);
			grenadeBulletAmount = 10;
			for (i = 0; i < grenadeBulletAmount; i++)
			{
				weaponBullet[weaponNo, i] = (GameObject)Instantiate(bulletPrefab);
				grenade = (Grenade)weaponBullet[weaponNo, i].GetComponent("Grenade");
				grenade.createBullet(_transform.position, 0, weapon.speed, 40, weapon.damage, weapon.particle, false);
			}
		}
		else if (type == Constants.LASER2)
		{
			bulletPrefab = Resources.Load(weapon.prefab);
			laser2BulletAmount = 15;
			for (i = 0; i < laser2BulletAmount; i++)
			{
				weaponBullet[weaponNo, i] = (GameObject)Instantiate(bulletPrefab);
				laser = (Laser)weaponBullet[weaponNo, i].GetComponent("Laser");
				// Unlike the others, a Laser receives this GameObject rather than a position.
				laser.createBullet(gameObject, 0, weapon.speed, 300, 10, weapon.damage, weapon.particle, null, true);

			}
		}
		else if (type == Constants.ROCKET)
		{
			bulletPrefab = Resources.Load(weapon.prefab);
			rocketBulletAmount = 10;
			for (i = 0; i < rocketBulletAmount; i++)
			{
				weaponBullet[weaponNo, i] = (GameObject)Instantiate(bulletPrefab);
				bullet = (Bullet)weaponBullet[weaponNo, i].GetComponent("Bullet");
				bullet.createBullet(_transform.position, 0, weapon.speed, 50, 10, weapon.damage, weapon.particle, null, false, false, true);
			}
		}
		else if (type == Constants.GRENADE2)
		{
			bulletPrefab = Resources.Load(weapon.prefab);
			grenade2BulletAmount = 10;
			for (i = 0; i < grenade2BulletAmount; i++)
			{
				weaponBullet[weaponNo, i] = (GameObject)Instantiate(bulletPrefab);
				grenade = (Grenade)weaponBullet[weaponNo, i].GetComponent("Grenade");
				grenade.createBullet(_transform.position, 0, weapon.speed, 40, weapon.damage, weapon.particle, true);
			}
		}
		else if (type == Constants.MELEE)
		{
			// Melee uses no pool. The created effect replaces meleeScript, which performMelee
			// resets on each hit.
			bulletPrefab = Resources.Load(weapon.prefab);
			GameObject meleeEffectClone = (GameObject)Instantiate(bulletPrefab);
			meleeScript = (Melee)meleeEffectClone.GetComponent("Melee");
			meleeScript.SetMeleeAttack(weapon.damage, weapon.particle);
		}
	}
	
	/// <summary>
	/// Returns a body to play at position with full health. shownHealthWidth goes to 0 so the
	/// hero's bar slides back up from empty.
	/// </summary>
	public virtual void resetPlayer(Vector3 position)
	{
		transform.position = position;
		_transform = transform;
		// Enemies resync to the map scroll here, so the next FixedUpdate does not move them by an
		// old offset.
		posOnMap = new Vector2(MapTiles.mapMoveX, MapTiles.mapMoveY);
		health = maxHealth;
		shownHealthWidth = 0;
		updateHealthBar();
		meshRenderer.enabled = true;
		boxCollider.enabled = true;
		// Starts the 1 s grace period that FixedUpdate and OnCollisionEnter check before an enemy
		// acts.
		time = Time.realtimeSinceStartup;
		anim = "spawn";
		// Plays spawn once. Because playAnim(false) leaves prevAnim empty, the next walk clip is
		// sure to start.
		playAnim(false);
		prevAnim = string.Empty;
		prevDirection = -1;
		deadTime = 0;
		
		if (!isAI)
		{
			// The hero follows playerToMove, not the map scroll.
			posOnMap = new Vector2(MapTiles.playerToMoveX, MapTiles.playerToMoveY);
			// Refills all three weapons of Control.weapons and starts 3 s of invulnerability.
			for (int i = 0; i < 3; i++)
				Control.weapons[i].ammoLeft = Control.weapons[i].ammo;
			invulnerableTime = Time.realtimeSinceStartup;
		}
		else
		{
			enemyHpBarTimer = 0;
			// Hides an enemy's health bar left over from its previous life.
			enemyHp.enabled = false;
		}
	}
	
	/// <summary>
	/// Used by FixedUpdate after a hero death. It keeps the current position and ammo, unlike
	/// resetPlayer, and starts invulnerability.
	/// </summary>
	public virtual void respawnPlayer()
	{
		health = maxHealth;
		shownHealthWidth = 0;
		updateHealthBar();
		meshRenderer.enabled = true;
		boxCollider.enabled = true;
		anim = "spawn";
		playAnim(false);
		prevAnim = string.Empty;
		prevDirection = -1;
		deadTime = 0;
		invulnerableTime = Time.realtimeSinceStartup;
	}
	
	/// <summary>
	/// Makes weaponNo the active slot. Its pool must already be filled by createBullet, because
	/// weaponShoot reads that row. Setting switchAnim to 1 makes updateSwitchAnimation slide the
	/// icon in.
	/// </summary>
	public virtual void equipWeapon(WeaponObject weapon, int weaponNo)
	{
		this.weapon = weapon;
		currentWeapon = weaponNo;
		weaponName.text = weapon.name;
		weaponAmmo.text = string.Empty + weapon.ammoLeft;
    	switchAnim = 1;
		createShootEffect(weapon.particle);
		soundPlayer.play("RELOAD_SOUND", false);
	}
	
	/// <summary>
	/// Fires the active weapon toward radian. With no ammo it returns before turning the sprite,
	/// firing or playing a sound.
	/// </summary>
	public virtual void weaponShoot(float radian)
	{
		Bullet bullet;
		Grenade grenade;
		Laser laser;
		float y = 0;
		float grenadeSpeed;
		int shot;
		int bulletNo;
		if (weapon.ammoLeft <= 0)
			return;
		
		// One round is used per call, however many projectiles weapon.shots launches.
		weapon.ammoLeft--;
		changeSprite(radian);
		// Rad2Deg turns radians into degrees. Both branches give (degree - 90) wrapped into 0..360,
		// so the effect points along the shot. For example, 0° becomes 270° and 180° becomes 90°.
		float degree = radian * Mathf.Rad2Deg;
		float shootRadian;
		
		if (degree < 0)
			shootRadian = degree + 270;
		else if (degree < 90)
			shootRadian = degree + 270;
		else
			shootRadian = degree - 90;
			
		shootEffect.transform.rotation = Quaternion.Euler(new Vector3(0, 0, shootRadian));
		shootEffectInfo.reset(new Vector3(_transform.position.x, _transform.position.y, -5));
		
		int type = weapon.type;
		if (type == Constants.RIFLE)
		{
			// For each shot, takes the first projectile whose line renderer is disabled and fires
			// it. If every one in the row is busy, that shot launches nothing.
			for (shot = 0; shot < weapon.shots; shot++)
			{
				for (bulletNo = 0; bulletNo < rifleBulletAmount; bulletNo++)
				{
					bullet = (Bullet)weaponBullet[currentWeapon, bulletNo].GetComponent("Bullet");
			
					if (!bullet.line.enabled)
					{
						bullet.resetBullet(_transform.position, radian, null);
						break;
					}
				}
			}
		}
		else if (type == Constants.SHOTGUN)
		{
			for (shot = 0; shot < weapon.shots; shot++)
			{
				for (bulletNo = 0; bulletNo < shotgunBulletAmount; bulletNo++)
				{
					bullet = (Bullet)weaponBullet[currentWeapon, bulletNo].GetComponent("Bullet");
			
					if (!bullet.line.enabled)
					{
						// Each pellet strays up to 0.5 rad (about 28.6°) either way.
						bullet.resetBullet(_transform.position, radian + Random.Range(-0.5f, 0.5f), null);
						break;
					}
				}
			}
		}
		else if (type == Constants.MISSILE)
		{
			
			for (shot = 0; shot < weapon.shots; shot++)
			{
				y = 0;
				// A single missile flies straight. With several, each gets its own random offset
				// of up to 0.5 rad, and each asks findTarget for a homing target.
				if (weapon.shots > 1)
					y = Random.Range(-0.5f, 0.5f);
				
				for (bulletNo = 0; bulletNo < missileBulletAmount; bulletNo++)
				{
					bullet = (Bullet)weaponBullet[currentWeapon, bulletNo].GetComponent("Bullet");
			
					if (!bullet.line.enabled)
					{
						bullet.resetBullet(_transform.position, radian + y, findTarget());
						break;
					}
				}
			}
			
		}
		else if (type == Constants.LASER)
		{
			for (shot = 0; shot < weapon.shots; shot++)
			{
				y = 0;
				if (weapon.shots > 1)
					y = Random.Range(-0.5f, 0.5f);
				
				for (bulletNo = 0; bulletNo < laserBulletAmount; bulletNo++)
				{
					bullet = (Bullet)weaponBullet[currentWeapon, bulletNo].GetComponent("Bullet");
			
					if (!bullet.line.enabled)
					{
						bullet.resetBullet(_transform.position, radian + y, null);
						break;
					}
				}
			}
		}
		else if (type == Constants.GRENADE)
		{
			for (shot = 0; shot < weapon.shots; shot++)
			{
				y = 0;
				grenadeSpeed = 0;
				// With several grenades, each also gets an integer speed change of -10 to 10, so
				// they land at different ranges.
				if (weapon.shots > 1)
				{
					y = Random.Range(-0.5f, 0.5f);
					grenadeSpeed = Random.Range(-10, 11);
				}
				
				for (bulletNo = 0; bulletNo < grenadeBulletAmount; bulletNo++)
				{
					grenade = (Grenade)weaponBullet[currentWeapon, bulletNo].GetComponent("Grenade");
			
					if (!grenade.line.enabled)
					{
						grenade.resetBullet(_transform.position, radian + y, (int)(weapon.speed + grenadeSpeed));
						break;
					}
				}
			}
		}
		else if (type == Constants.LASER2)
		{
			// Launches a single laser per call, whatever weapon.shots is, using the first laser
			// that reports ready. y is still 0 here, so the laser goes exactly along radian.
			laser = null;
			for (bulletNo = 0; bulletNo < laser2BulletAmount; bulletNo++)
			{
				laser = (Laser)weaponBullet[currentWeapon, bulletNo].GetComponent("Laser");
		
				if (laser.ready)
				{
					laser.resetBullet(_transform.position, radian + y);
					break;
				}
			}
			playerShootDirection = radian;
		}
		else if (type == Constants.ROCKET)
		{
			for (shot = 0; shot < weapon.shots; shot++)
			{
				for (bulletNo = 0; bulletNo < rocketBulletAmount; bulletNo++)
				{
					bullet = (Bullet)weaponBullet[currentWeapon, bulletNo].GetComponent("Bullet");
			
					if (!bullet.line.enabled)
					{
						bullet.resetBullet(_transform.position, radian, null);
						break;
					}
				}
			}
		}
		else if (type == Constants.GRENADE2)
		{
			for (shot = 0; shot < weapon.shots; shot++)
			{
				y = 0;
				grenadeSpeed = 0;
				if (weapon.shots > 1)
				{
					y = Random.Range(-0.5f, 0.5f);
					grenadeSpeed = Random.Range(-10, 11);
				}
				
				for (bulletNo = 0; bulletNo < grenade2BulletAmount; bulletNo++)
				{
					grenade = (Grenade)weaponBullet[currentWeapon, bulletNo].GetComponent("Grenade");
			
					if (!grenade.line.enabled)
					{
						grenade.resetBullet(_transform.position, radian + y, (int)(weapon.speed + grenadeSpeed));
						break;
					}
				}
			}
		}
		weaponAmmo.text = string.Empty + weapon.ammoLeft;
		// Limits shot sounds to one per 0.1 s, so rapid fire does not stack them.
		if (Time.realtimeSinceStartup - bulletSoundTime > 0.1f)
		{
			bulletSoundTime = Time.realtimeSinceStartup;
			soundPlayer.play(weapon.sound, false);
		}
	}
	
	/// <summary>
	/// Queries the tagged enemies again so findTarget sees enemies spawned after insertPlayerInfo.
	/// </summary>
	public virtual void resetEnemy()
	{
		smallEnemies = null;
		bigEnemies = null;
		smallEnemies = GameObject.FindGameObjectsWithTag("smallEnemy");
		bigEnemies = GameObject.FindGameObjectsWithTag("bigEnemy");
	}
	
	/// <summary>
	/// Picks a homing target among enemies whose renderer is enabled. The nearest small enemy is
	/// the default. A big enemy is considered only if it is nearer than that, because shortest
	/// carries over between the loops, and even then it wins only one time in three. For example,
	/// with a small enemy at 100 and a big one at 80, the big one is chosen on a roll of 0 out of
	/// 0–2; with the big one at 120, the small one is always chosen. With no visible enemy it
	/// returns null.
	/// </summary>
	public virtual GameObject findTarget()
	{
		float distance = -1;
		float shortest = -1;
		GameObject nearestEnemy = null;
		GameObject targetEnemy = null;
		Player player;
		int i;
		
		for (i = 0; i < smallEnemies.Length; i++)
		{
			player = (Player)smallEnemies[i].GetComponent("Player");
			if (player.meshRenderer.enabled)
			{
				distance = Vector2.Distance(smallEnemies[i].transform.position, _transform.position);
				if (shortest == -1 || distance < shortest)
				{
					shortest = distance;
					nearestEnemy = smallEnemies[i];
				}
			}
		}
		
		if (nearestEnemy != null)
			targetEnemy = nearestEnemy;
		
		nearestEnemy = null;
		for (i = 0; i < bigEnemies.Length; i++)
		{
			player = (Player)bigEnemies[i].GetComponent("Player");
			if (player.meshRenderer.enabled)
			{
				distance = Vector2.Distance(bigEnemies[i].transform.position, _transform.position);
				if (shortest == -1 || distance < shortest)
				{
					shortest = distance;
					nearestEnemy = bigEnemies[i];
				}
			}
		}
		
		if (nearestEnemy != null && Random.Range(0, 3) == 0)
			targetEnemy = nearestEnemy;
		
		return targetEnemy;
	}
	
	/// <summary>
	/// Sets an enemy's combat stats. Enemies with speed 0 or less are fully frozen. Moving ones
	/// stay free in x and y but cannot rotate or leave their z plane.
	/// </summary>
	public virtual void activateAI(int damage, int speed, float attackSpeed, int cash, int xp, float stun)
	{
		this.damage = damage;
		this.speed = speed;
		this.attackSpeed = attackSpeed;
		this.cash = cash;
		this.xp = xp;
		this.stun = stun;
		deadTime = 0;
		
		if (speed > 0)
			rb.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
		else
			rb.constraints = RigidbodyConstraints.FreezeAll;
	}
	
	/// <summary>
	/// Maps an Atan2 angle in degrees (-180 to 180) to eight 45° sectors centred on the axes. For
	/// example, 30 gives WALK_RIGHT_UP, -90 gives WALK_BOTTOM and exactly 180 gives WALK_LEFT.
	/// Angles of 202 or more fall through to 0.
	/// </summary>
	public virtual int getDirection(float degree)
	{
		int direction = 0;
		if (degree < -158)
			direction = Constants.WALK_LEFT;
		else if (degree < -113)
			direction = Constants.WALK_LEFT_BOTTOM;
		else if (degree < -68)
			direction = Constants.WALK_BOTTOM;
		else if (degree < -23)
			direction = Constants.WALK_RIGHT_BOTTOM;
		else if (degree < 22)
			direction = Constants.WALK_RIGHT;
		else if (degree < 67)
			direction = Constants.WALK_RIGHT_UP;
		else if (degree < 112)
			direction = Constants.WALK_UP;
		else if (degree < 157)
			direction = Constants.WALK_LEFT_UP;
		else if (degree < 202)
			direction = Constants.WALK_LEFT;
		return direction;
	}
	
	/// <summary>
	/// Chooses walk and facing clips for the angle but does not play them; callers follow with
	/// playAnim or playDirection. It does nothing while dead, and it chooses only when the sector
	/// differs from prevDirection.
	/// </summary>
	public virtual void changeSprite(float radian)
	{
		float degree = radian * Mathf.Rad2Deg;
		int direction;
		Quaternion rotation;
		
		if (deadTime > 0)
			return;
		
		this.radian = radian;

		direction = getDirection(degree);
		if (prevDirection != direction)
		{
			rotation = transform.rotation;
			rotation.y = 0;
			transform.rotation = rotation;
			if (direction == Constants.WALK_LEFT) //walk left
			{
				anim = "walk left";
				sprite = "face left";
			}
			else if (direction == Constants.WALK_LEFT_BOTTOM) //walk left bottom
			{
				anim = "walk left bottom";
				sprite = "face left bottom";
			}
			else if (direction == Constants.WALK_BOTTOM) //walk bottom
			{
				anim = "walk bottom";
				sprite = "face bottom";
			}
			else if (direction == Constants.WALK_RIGHT_BOTTOM) // walk right bottom
			{
				// Right-facing sectors reuse the left clips and mirror the sprite by writing -180
				// into the rotation's y component. The clear to 0 above undoes this for
				// left-facing sectors.
				rotation = transform.rotation;
				rotation.y = -180;
				transform.rotation = rotation;
				anim = "walk left bottom";
				sprite = "face left bottom";
			}
			else if (direction == Constants.WALK_RIGHT) //walk right
			{
				rotation = transform.rotation;
				rotation.y = -180;
				transform.rotation = rotation;
				anim = "walk left";
				sprite = "face left";
			}
			else if (direction == Constants.WALK_RIGHT_UP) //walk right top
			{
				rotation = transform.rotation;
				rotation.y = -180;
				transform.rotation = rotation;
				anim = "walk left top";
				sprite = "face left top";
			}
			else if (direction == Constants.WALK_UP) //walk top
			{
				anim = "walk up";
				sprite = "face top";
			}
			else if (direction == Constants.WALK_LEFT_UP) //walk left top
			{
				anim = "walk left top";
				sprite = "face left top";
			}
			prevDirection = direction;
		}
	}
	
	/// <summary>
	/// Plays a one-shot hit clip for the angle, mirrored for right-facing sectors as in
	/// changeSprite. stopAnim first clears prevAnim and prevDirection, so the clip always restarts
	/// and the next changeSprite chooses the walk clip again.
	/// </summary>
	public virtual void performMelee(float radian)
	{
		float degree = radian * Mathf.Rad2Deg;
		int direction;
		Quaternion rotation;
		
		if (deadTime > 0)
			return;
		
		stopAnim();
		this.radian = radian;

		direction = getDirection(degree);
		rotation = transform.rotation;
		rotation.y = 0;
		transform.rotation = rotation;
		if (direction == Constants.WALK_LEFT) //walk left
		{
			anim = "hit left";
		}
		else if (direction == Constants.WALK_LEFT_BOTTOM) //walk left bottom
		{
			anim = "hit left bottom";
		}
		else if (direction == Constants.WALK_BOTTOM) //walk bottom
		{
			anim = "hit bottom";
		}
		else if (direction == Constants.WALK_RIGHT_BOTTOM) // walk right bottom
		{
			rotation = transform.rotation;
			rotation.y = -180;
			transform.rotation = rotation;
			anim = "hit left bottom";
		}
		else if (direction == Constants.WALK_RIGHT) //walk right
		{
			rotation = transform.rotation;
			rotation.y = -180;
			transform.rotation = rotation;
			anim = "hit left";
		}
		else if (direction == Constants.WALK_RIGHT_UP) //walk right top
		{
			rotation = transform.rotation;
			rotation.y = -180;
			transform.rotation = rotation;
			anim = "hit left top";
		}
		else if (direction == Constants.WALK_UP) //walk top
		{
			anim = "hit up";
		}
		else if (direction == Constants.WALK_LEFT_UP) //walk left top
		{
			anim = "hit left top";
		}
		playAnim(false);
		// Only the hero has a melee effect to reset. meleeAnimationTime lets FixedUpdate return to
		// walking 1 s later.
		if (!isAI)
		{
			meleeScript.reset(transform.position, radian);
			meleeAnimationTime = Time.realtimeSinceStartup;
		}
	}
	
	/// <summary>
	/// A looping clip is stored in prevAnim, so calling this again every step does not restart it.
	/// A one-shot clip clears prevAnim, so the same clip can be triggered again.
	/// </summary>
	public virtual void playAnim(bool loop)
	{
		if (!prevAnim.Equals(anim))
		{
			otSprite.Stop();
			if (loop)
			{
				otSprite.PlayLoop(anim);
				prevAnim = anim;
			}
			else
			{
				otSprite.PlayOnce(anim);
				prevAnim = string.Empty;
			}
		}
	}
	
	/// <summary>
	/// Shows the still facing clip once and stores it in prevAnim, so repeated calls do nothing
	/// until another clip plays.
	/// </summary>
	public virtual void playDirection()
	{
		if (!prevAnim.Equals(sprite))
		{
			otSprite.Stop();
			otSprite.PlayOnce(sprite);
			prevAnim = sprite;
		}
	}
	
	public virtual void stopAnim()
	{
		prevAnim = string.Empty;
		prevDirection = -1;
		otSprite.Stop();
	}
		
	/// <summary>
	/// Moves an enemy toward the object named "Hero". It also turns the collider back on after the
	/// contact attack in OnCollisionEnter disabled it.
	/// </summary>
	public virtual void AIMove()
	{
		boxCollider.enabled = true;
		// Heading and speed are recomputed only once a second. The integer jitter adds -2 to 2, a
		// moving enemy keeps at least 1, and the speed is capped at the remaining distance. For
		// example, speed 5 with the hero 3 units away gives 3 units per second.
		if (Time.realtimeSinceStartup - AIMoveCalculationTime > 1)
		{
			AIMoveCalculationTime = Time.realtimeSinceStartup;
			GameObject hero = GameObject.Find("Hero");
			Vector3 distanceToMove = hero.transform.position - _transform.position; 
			float radian = Mathf.Atan2(distanceToMove.y, distanceToMove.x);
			float distance = Vector2.Distance(hero.transform.position, _transform.position);
			int speed = this.speed + Random.Range(-2,3);
			
			if (this.speed > 0 && speed < 1)
				speed = 1;
			changeSprite(radian);
			if (speed > distance) //not overlap
				speed = (int)distance;
			if (speed > 0)
				playAnim(true);
			else
				stopAnim();
			
			// Physics velocity is cleared because motion comes only from the manual step below.
			rb.velocity = Vector3.zero;
			speedX = Mathf.Cos(radian) * speed;
			speedY = Mathf.Sin(radian) * speed;
		}
		
		Vector3 position = _transform.position;
		position.x += speedX * Time.deltaTime;
		position.y += speedY * Time.deltaTime;
		_transform.position = position;
	}
	
	/// <summary>
	/// Applies a hit. Defense takes an integer percentage off, with a floor of 1. For example, 25
	/// damage at 30 defense gives 25 - 750 / 100 = 18. Hits are ignored during invulnerability and
	/// once health is 0.
	/// </summary>
	public virtual void OnDamage(int damage)
	{
		Effect effectScript;
		int i;
		int no;
		
		if (invulnerableTime > 0)
			return;
	
		damage -= damage * defense / 100;
		if (damage < 1)
			damage = 1;
		
		
		if (health > 0)
		{
			health -= damage;
			if (isAI)
				stunTime = Time.realtimeSinceStartup;
				
			if (health <= 0) //dead
			{
				health = 0;
				deadTime = Time.realtimeSinceStartup;
				anim = "die";
				playAnim(false);
				destroyCollision();
				
				// Uses the first dead-effect slot that is empty or whose Effect is ready. If none
				// is free, no effect plays.
				for (i = 0; i < Constants.MAX_DEAD_EFFECTS; i++)
				{
					no = -1;
					if (MapTiles.deadEffect[i] == null)
						no = i;
					else
					{
						effectScript = (Effect)MapTiles.deadEffect[i].GetComponent("Effect");
						if (effectScript.ready)
							no = i;
					}
					if (no >= 0)
					{
						MapTiles.DeadEffect(gameObject.tag, no, gameObject.transform.position);
						break;
					}
				}
				
				if (isAI)
				{
					Control.player_exp += xp;
					// Kill rewards. Cash is raised by the hero's cashBonus percentage; for
					// example, 10 cash with a 50 bonus gives 15.
					Control.player_cash += cash + cash * Control.playerInfo.cashBonus / 100;
					Control.enemyKilled++;
					Control.player_kills++;
				}
			}
			else //blood water
			{
				// Blood effects are limited to one every 0.5 s per body, using the same free-slot
				// search as the death effect.
				if (Time.realtimeSinceStartup - bloodEffectTime > 0.5f) //to label spam blood
				{
					for (i = 0; i < Constants.MAX_BLOOD_EFFECTS; i++)
					{
						no = -1;
						if (MapTiles.bloodEffect[i] == null)
							no = i;
						else
						{
							effectScript = (Effect)MapTiles.bloodEffect[i].GetComponent("Effect");
							if (effectScript.ready)
								no = i;
						}
					
						if (no >= 0)
						{
							bloodEffectTime = Time.realtimeSinceStartup;
							MapTiles.BloodEffect(gameObject.tag, no, gameObject.transform.position);
							break;
						}
					}
				}
			}
			
			if (isAI)
			{
				// Places the enemy bar at the body's screen position (world units centred on 0,
				// plus half the screen). Its width is proportional to health; for example, 50 * 30
				// / 100 = 15.
				enemyHp.pixelInset = new Rect(transform.position.x + Constants.screenWidth / 2, transform.position.y + Constants.screenHeight / 2, enemyHPBar * health / maxHealth, enemyHp.pixelInset.height);
				
				enemyHp.enabled = true;
				enemyHpBarTimer = Time.realtimeSinceStartup;
			}
		}
		// Runs even when the hit was ignored because health was already 0.
		if (!isAI)
			updateHealthBar();
	}
	
	public virtual void destroyCollision()
	{
		boxCollider.enabled = false;
	}
	
	public virtual void destroyBody()
	{
		meshRenderer.enabled = false;
	}
	
	/// <summary>
	/// Integer proportion of the full bar. For example, 75 of 100 health on a 128-wide bar gives
	/// 96. Only the target changes here; updateHealthAnimation moves the drawn width toward it.
	/// </summary>
	public virtual void updateHealthBar()
	{
		healthWidth = health * maxHealthWidth / maxHealth;
	}
	
	public virtual void updateHealthAnimation()
	{
		// One pixel per call, so a bar refilling from 0 to 128 takes 128 FixedUpdate steps.
		if (shownHealthWidth < healthWidth)
			shownHealthWidth++;
		else if (shownHealthWidth > healthWidth)
			shownHealthWidth--;
		
		healthBar.pixelInset = new Rect(healthXPos, healthYPos, shownHealthWidth, healthHeight);
	}
	
	/// <summary>
	/// equipWeapon sets switchAnim to 1. The next call notes the time in switchAnimTime, and over the
	/// following 0.3 s the switch icon rises from just below the screen's edge to where Control.Start
	/// placed it (360, 0, 114, 47 of the 800x480 layout), where it stays once switchAnim is back to 0.
	/// </summary>
	public virtual void updateSwitchAnimation()
	{
		if (switchAnim == 1)
		{
			switchAnim = 2;
			switchAnimTime = Time.realtimeSinceStartup;
		}
		if (switchAnim == 2)
		{
			float passed = Time.realtimeSinceStartup - switchAnimTime;
			if (passed < 0.3f)
				weaponIcon = updateUIPosition(360, (int)(-47 * (0.3f - passed) / 0.3f), 114, 47, weaponIcon);
			else
			{
				switchAnim = 0;
				weaponIcon = updateUIPosition(360, 0, 114, 47, weaponIcon);
			}
		}
	}
	
	/// <summary>
	/// Contact attack for living enemies. It runs only while the game is running and at least 1 s
	/// after resetPlayer.
	/// </summary>
	public virtual void OnCollisionEnter(Collision collision)
	{
		GameObject other = collision.gameObject;
		
		if (!Control.gameEnd && !Control.pauseGame && health > 0 && isAI && Time.realtimeSinceStartup - time > 1) 
		{
			if (other.tag.Equals("player"))
			{
				// Disabling the collider stops one touch from landing repeated hits; AIMove turns
				// it back on. The stored radian is the last heading toward the hero.
				if (Time.realtimeSinceStartup - meleeAttackTime > attackSpeed) 
				{
					boxCollider.enabled = false;
					meleeAttackTime = Time.realtimeSinceStartup;
					performMelee(radian);
					Player player = (Player)other.GetComponent("Player");
					player.OnDamage(damage);
				}
			}
		}
	}
	
	/// <summary>
	/// Per physics step. While the game is paused or over, it only zeroes velocity.
	/// </summary>
	public virtual void FixedUpdate()
	{
		if (!Control.gameEnd && !Control.pauseGame)
		{
			float x;
			float y;
			Vector3 offset;
			if (isAI)
			{
				// Hidden enemies, including dead ones after destroyBody, skip all processing until
				// resetPlayer.
				if (!meshRenderer.enabled)
					return;
				
				playerMove = false;
				// Enemies move against the map scroll so they stay fixed on the map. For example,
				// mapMoveX going from 100 to 104 moves the enemy 4 units left.
				if (posOnMap.x != MapTiles.mapMoveX)
				{
					distance = MapTiles.mapMoveX - posOnMap.x;
					posOnMap.x = MapTiles.mapMoveX;
					x = transform.position.x - distance;
					offset = transform.position;
					offset.x = x;
					transform.position = offset;
					playerMove = true;
				}
				if (posOnMap.y != MapTiles.mapMoveY)
				{
					distance = MapTiles.mapMoveY - posOnMap.y;
					posOnMap.y = MapTiles.mapMoveY;
					y = transform.position.y - distance;
					offset = transform.position;
					offset.y = y;
					transform.position = offset;
					playerMove = true;
				}
				
				rb.velocity = new Vector3(0,0,0);
				
				if (enemyHpBarTimer > 0)
				{
					if (Time.realtimeSinceStartup - enemyHpBarTimer > 2)
					{
						enemyHpBarTimer = 0;
						enemyHp.enabled = false;
					}
					else
					{
						// Keeps the visible bar on top of the moving enemy until 2 s after the
						// last hit.
						enemyHp.pixelInset = new Rect(transform.position.x + Constants.screenWidth / 2, transform.position.y + Constants.screenHeight / 2, enemyHPBar * health / maxHealth, enemyHp.pixelInset.height);
					}
				}
				
				if (Time.realtimeSinceStartup - indicatorTime > 0.5f) //add little delay
				{
					indicatorTime = Time.realtimeSinceStartup;
					// Checked at most every 0.5 s. Off-screen enemies get an edge arrow; on-screen
					// ones hide theirs.
					if (!Control.screenArea.Contains(new Vector2(transform.position.x, transform.position.y)))
						setIndicator();
					else
						MapTiles.indicators[indicatorNo].enabled = false;
				}
			}
			else
			{
				playerMove = false;
				// The hero moves with the playerToMove offsets, in the same direction as their
				// change.
				if (posOnMap.x != MapTiles.playerToMoveX)
				{
					distance = MapTiles.playerToMoveX - posOnMap.x;
					posOnMap.x = MapTiles.playerToMoveX;
					x = transform.position.x + distance;
					offset = transform.position;
					offset.x = x;
					transform.position = offset;
					playerMove = true;
				}
				if (posOnMap.y != MapTiles.playerToMoveY)
				{
					distance = MapTiles.playerToMoveY - posOnMap.y;
					posOnMap.y = MapTiles.playerToMoveY;
					y = transform.position.y + distance;
					offset = transform.position;
					offset.y = y;
					transform.position = offset;
					playerMove = true;
				}
			}
			
			if (health <= 0)
			{
				// The AI body disappears, and the hero spends a life and respawns in place. With
				// no lives left, the game ends as lost.
				if (Time.realtimeSinceStartup - deadTime > 1) //delay 1 so that dead anim can finish half
				{
					if (isAI)
						destroyBody();
					else
					{
						if (life > 0)
						{
							life--;
							respawnPlayer();
						}
						else
						{
							Control.gameEnd = true;
							Control.gameLose = true;
						}
					}
				}
			}
			else if (isAI)
			{
				if (Time.realtimeSinceStartup - time > 1) //delay 1 until world loading finished
				{
					// Enemies hold still while their attack cooldown runs and while stunned after
					// a hit.
					if (Time.realtimeSinceStartup - meleeAttackTime > attackSpeed && Time.realtimeSinceStartup - stunTime > stun)
						AIMove();
				}
			}
			else if (!isAI)
			{
				// Frames 40 to 79 are treated as the attack clip. Moving cancels the melee timer,
				// and on frames whose index leaves 7 modulo 8, prevDirection is cleared so
				// changeSprite chooses the walk clip again.
				if (playerMove && otSprite._frameIndex >= 40 && otSprite._frameIndex < 80 ) //interupt attack anim if player move
				{
					meleeAnimationTime = 0;
					if (otSprite._frameIndex % 8 == 7)
					{
						prevDirection = -1;
						changeSprite(radian);
					}
				}
				if (meleeAnimationTime > 0)
				{
					if (Time.realtimeSinceStartup - meleeAnimationTime > 1) //melee attack animation
					{
						meleeAnimationTime = 0;
						changeSprite(radian);
						playAnim(false);
					}
				}
				
				// Regen is applied every 3 s and capped at maxHealth. For example, regen 5 at 98
				// of 100 health gives 100. This branch is skipped while dead, because health <= 0
				// is handled above.
				if (regen > 0 && Time.realtimeSinceStartup - regenTime > 3) //add regen each 3 seconds
				{
					regenTime = Time.realtimeSinceStartup;
					if (health < maxHealth)
					{
						health += regen;
						if (health > maxHealth)
							health = maxHealth;
						
						updateHealthBar();
					}
				}
			}
			
			if (!isAI)
			{
				updateHealthAnimation();
				updateSwitchAnimation();
			}
			
			if (invulnerableTime > 0)
			{
				// Blinks during invulnerability: within each half second, 0.2 s transparent and
				// 0.3 s additive.
				if (Time.realtimeSinceStartup % 0.5f < 0.2f)
				{
					otSprite._transparent = true;
					otSprite._additive = false;
				}
				else
				{
					otSprite._transparent = false;
					otSprite._additive = true;
				}
				
				// After 3 s invulnerability ends, and the sprite is left transparent and not
				// additive.
				if (Time.realtimeSinceStartup - invulnerableTime >= 3)
				{
					invulnerableTime = 0;
					otSprite._transparent = true;
					otSprite._additive = false;
				}
			}
		}
		else
			rb.velocity = new Vector3(0,0,0);
	}
}
