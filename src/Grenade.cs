/*
 * Simulates a lobbed grenade drawn as a two-point line. The head moves across the screen at a
 * fixed velocity while its z value acts as height: it rises until the head has travelled half its
 * speed from the start, then falls back to -1. At that point a box collider is grown and enabled
 * as the blast, and an effect is spawned. createBullet prepares the components once and
 * resetBullet launches the grenade by enabling the line, which Update treats as the in-use flag;
 * destroyGrenade ends it. While active, all points are shifted against map scrolling read from
 * MapTiles.
 */
using UnityEngine;

[System.Serializable]
public class Grenade : MonoBehaviour {
	
	public LineRenderer line;
	
	public float radian;
	public int speed;
	public int tailLength;
	public int tailSpeed;
	public int damage;
	
	public Vector3 basePosition;
	public Vector3 headPosition;
	public Vector3 tailPosition;
	
	public Rect screenSize;
	public float moveX;
	public float moveY;
	
	public bool unbreakable;
	
	public float headSpeedX;
	public float headSpeedY;
	
	public float tailSpeedX;
	public float tailSpeedY;
	
	public Grenade () {
		screenSize = new Rect(-400, -240, 800, 480);
	}
	
	public bool burning;
	public float duration;
	public Transform _transform;
	
	public float gravity;
	public float explosionTime;
	public BoxCollider explosion;
	
	public Vector2 posOnMap;
	public float distance;
	
	public float burningTime;
	
	/// <summary>
	/// Leaves both the collider and the line disabled, so the grenade stays idle until resetBullet;
	/// a burning grenade keeps its blast for five seconds instead of one.
	/// </summary>
	public virtual void createBullet ( Vector3 position, float radian, int speed, int tailLength, int damage, string particle, bool burning ) {
		
		explosion = (BoxCollider)gameObject.GetComponent("BoxCollider");
		explosion.enabled = false;
		
		line = (LineRenderer)GetComponent(typeof(LineRenderer));
		line.enabled = false;
		
		basePosition = headPosition = tailPosition = position;
		
		setLinePosition(0, new Vector3(headPosition.x, headPosition.y, -1));
		setLinePosition(1, new Vector3(tailPosition.x, tailPosition.y, -1));
		
		this.tailLength = tailLength;
		this.radian = radian;
		this.damage = damage;
		this.speed = speed;
		this.burning = burning;
		
		if ( burning ) 
			duration = 5;
		else
			duration = 1;
		gravity = -10;
		
		headSpeedX = Mathf.Cos(radian) * speed;
		headSpeedY = Mathf.Sin(radian) * speed;
		
		// The tail vector points opposite the travel direction with length tailLength; Update
		// scales it by the current height before applying it.
		tailSpeedX = -Mathf.Cos(radian) * tailLength;
		tailSpeedY = -Mathf.Sin(radian) * tailLength;
		
		

		// Records the map scroll at launch so Update can move the points by any later scroll
		// change.
		posOnMap = new Vector2(MapTiles.mapMoveX, MapTiles.mapMoveY);
		
	}
	
	public virtual void resetBullet ( Vector2 position, float radian, int speed ) {
		
		// A Vector2 position gives z 0, so each flight starts at height 0 and rises toward
		// negative z.
		basePosition = headPosition = tailPosition = position;
		
		setLinePosition(0, new Vector3(headPosition.x, headPosition.y, -1));
		setLinePosition(1, new Vector3(tailPosition.x, tailPosition.y, -1));

		this.radian = radian;
		this.speed = speed;
		
		headSpeedX = Mathf.Cos(radian) * speed;
		headSpeedY = Mathf.Sin(radian) * speed;
		
		tailSpeedX = -Mathf.Cos(radian) * tailLength;
		tailSpeedY = -Mathf.Sin(radian) * tailLength;
		
		posOnMap = new Vector2(MapTiles.mapMoveX, MapTiles.mapMoveY);
		gravity = -10;
		
		// Clearing explosionTime lets Update take the flight branch again, and enabling the line
		// marks the grenade as in use.
		explosionTime = 0;
		line.enabled = true;
		
	}
	
	/// <summary>
	/// Index 0 also moves this object's transform, so the blast collider on the same object follows
	/// the head.
	/// </summary>
	public virtual void setLinePosition ( int index, Vector3 pos ) {
		
		line.SetPosition(index, pos);
		
		if ( index == 0 )
			line.transform.position = pos;
		
	}
	
	/// <summary>
	/// With speed 200, for example, gravity flips once the head is more than 100 units (integer
	/// division) from the base, turning rising into falling.
	/// </summary>
	public virtual void gravityChange () {
		
		var dis = Vector2.Distance(headPosition, basePosition);
		if ( dis > speed / 2)
			gravity = -gravity;
		
	}
	
	/// <summary>
	/// Adds to the stored offsets rather than replacing them.
	/// </summary>
	public virtual void movePosition ( float moveX, float moveY ) {
		
		this.moveX += moveX;
		this.moveY += moveY;
		
	}
	
	/// <summary>
	/// Objects tagged "player" and anything named "melee" are ignored. Other objects not tagged
	/// "obstacle" are hurt when they carry a Player.
	/// </summary>
	public virtual void OnCollisionEnter ( Collision collision ) {
		
		var obj = collision.gameObject;
		if ( obj != null)
			if ( !obj.tag.Equals("player") && !obj.name.Equals("melee") )	
				if ( obj.tag.Equals("obstacle") ) {
					
					var obstacle = (Obstacle)obj.GetComponent("Obstacle");
					obstacle.OnDamage(damage);
					
				}
				else {
					
					var player = (Player)obj.GetComponent("Player");
					if ( player != null )
						player.OnDamage(damage);
					
				}
		
	}
	
	public GameObject explodeEffect;
	public Effect explodeEffectInfo;
	
	/// <summary>
	/// The effect lives half a second longer than the blast, and Control.shakeTimer is set to the
	/// current time.
	/// </summary>
	public virtual void createExplodeEffect ( Vector3 pos ) {
			
			if ( burning )
				explodeEffect = (GameObject)Instantiate(Resources.Load("Effects/pfx/GrenadeBurning"));
			else
				explodeEffect = (GameObject)Instantiate(Resources.Load("Effects/pfx/GrenadeExplosion"));
		
			explodeEffectInfo = (Effect)explodeEffect.AddComponent("Effect");
			explodeEffectInfo.start();
			
			if ( burning )
				explodeEffectInfo.setSound("Fire_01");
			else
				explodeEffectInfo.setSound("Exp_Smooth 4");
		
			explodeEffectInfo.effectTime = duration+0.5f;
			explodeEffectInfo.reset(pos);
		
			Control.shakeTimer = Time.realtimeSinceStartup;
		
	}
	
	public virtual void Update () {
		
		/*If the grenade is in use*/
		if ( line.enabled ) {
			
			// If the map scrolled by 10 in x, every point moves by -10, so the grenade keeps its
			// place relative to the map.
			if ( posOnMap.x != MapTiles.mapMoveX ) {
				distance = MapTiles.mapMoveX - posOnMap.x;
				posOnMap.x = MapTiles.mapMoveX;
				headPosition.x = headPosition.x - distance;
				tailPosition.x = tailPosition.x - distance;
				basePosition.x = basePosition.x - distance;
			}
			
			if ( posOnMap.y != MapTiles.mapMoveY ) {
				distance = MapTiles.mapMoveY - posOnMap.y;
				posOnMap.y = MapTiles.mapMoveY;
				headPosition.y = headPosition.y - distance;
				tailPosition.y = tailPosition.y - distance;
				basePosition.y = basePosition.y - distance;
			}
			
			// The blast starts only on the way down, once z is back at -1 with positive gravity.
			// For example, at 10 per second z falls from 0 to about -5 during the rise, then
			// climbs back to -1.
			if ( explosionTime <= 0 )
				if ( headPosition.z >= -1 && gravity > 0 ) 
				{
					
					headPosition.z = -1;
					
					explosionTime = Time.realtimeSinceStartup;
					burningTime = Time.realtimeSinceStartup;
					
					// Grows the collider to 100 by 100 so the blast covers an area around the
					// head.
					var size = explosion.size;
					size.x = 100;
					explosion.size = size;
					
					size = explosion.size;
					size.y = 100;
					explosion.size = size;
					
					explosion.enabled = true;
					 
					// The transform is still where the head was drawn last frame, because the line
					// is updated only at the end of Update.
					createExplodeEffect(explosion.transform.position);
				}
				else {
					
					/*Max height*/
					if ( gravity < 0 )
						gravityChange();
					
	            	headPosition.x = headPosition.x + headSpeedX * Time.deltaTime;
		        	headPosition.y = headPosition.y + headSpeedY * Time.deltaTime;
					headPosition.z = headPosition.z + gravity * Time.deltaTime;
					
					// The tail offset is scaled by z/gravity. With tailLength 20, radian 0 and z
					// -4, the tail sits at head.x - 8 while rising and at head.x + 8 while
					// falling.
					tailPosition.x = headPosition.x + tailSpeedX * headPosition.z / gravity;
					tailPosition.y = headPosition.y + tailSpeedY * headPosition.z / gravity;
					tailPosition.z = headPosition.z + -gravity * Time.deltaTime;
					
					
				}
			else if ( Time.realtimeSinceStartup - explosionTime > duration ) {
				destroyGrenade();
			}
			else if ( burning && line.enabled ) {
				
				// A burning blast turns its collider off whenever 0.5 s have passed since
				// burningTime, resets that timer, and turns the collider back on 0.1 s later.
				if ( Time.realtimeSinceStartup - burningTime > 0.5f ) {
					
					burningTime = Time.realtimeSinceStartup;
					explosion.enabled = false;
					
				}
				else
					if ( !explosion.enabled && Time.realtimeSinceStartup - burningTime > 0.1f ) {
						explosion.enabled = true;
					}
			}
			
			// Redrawn every active frame, including during the blast, after any map shift.
			setLinePosition(0, headPosition);
			setLinePosition(1, tailPosition);

		}
		
	}
	
	/// <summary>
	/// The line.enabled guard makes repeated calls do nothing; it removes the effect created by
	/// createExplodeEffect.
	/// </summary>
	public virtual void destroyGrenade ( ) {
		
		if ( line.enabled ) {
			
			line.enabled = false;
			explosion.enabled = false;
			
			Destroy(explodeEffectInfo);
			Destroy(explodeEffect);

		}
		
	}
	
}
