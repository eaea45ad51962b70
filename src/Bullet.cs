/*
 * Runs a projectile drawn as a line: its head moves at speed along radian, and its tail trails up
 * to tailLength behind. createBullet stores the settings and leaves the line and collider off.
 * resetBullet places, aims and enables the bullet, and destroyBullet only switches both off, so
 * one object can be fired again and again. While the bullet is enabled, FixedUpdate steers it
 * toward a target, shifts it against map scrolling read from MapTiles and redraws it.
 * OnCollisionEnter damages what it hits and may reflect the bullet or make it explode.
 */
using UnityEngine;

[System.Serializable]
public class Bullet : MonoBehaviour {

	public LineRenderer line;
	public float radian = 0;
	public int speed;
	public int damage = 0;
	public int tailLength;
	public int tailSpeed;
	public Vector2 basePosition;
	public Vector2 headPosition;
	public Vector2 tailPosition;
	/// <summary>
	/// The constructor sets this to x from -500 to 500 and y from -300 to 300; FixedUpdate turns
	/// the bullet off once head and tail are both outside it.
	/// </summary>
	public Rect screenSize;
	public float lifeTime;
	public float bulletTime;
	public GameObject target;
	public Player targetInfo;
	public float moveX;
	public float moveY;
	public bool unbreakable;
	public float headSpeedX;
	public float headSpeedY;
	/// <summary>
	/// tailSpeedX and tailSpeedY are fixed offsets from head to tail, not rates: -cos and -sin of
	/// radian times tailLength.
	/// </summary>
	public float tailSpeedX;
	public float tailSpeedY;
	public float bulletDirectionCheckTime;
	public Vector2 posOnMap;
	public float distance;
	public BoxCollider boxCollider;
	public bool reflect;
	public bool explode;
	public GameObject explodeEffect;
	public Effect explodeEffectInfo;

	public Bullet(){
		screenSize = new Rect(-500,-300,1000,600);
	}

	/// <summary>
	/// Must run before resetBullet, which reuses the speed, tailLength and other settings stored
	/// here and the line and collider fetched here. The bullet ends disabled, so it neither draws
	/// nor collides yet.
	/// </summary>
	public virtual void createBullet (Vector2 position, float radian, int speed, int tailLength, float lifeTime, 
		int damage, string particle, GameObject target, bool unbreakable, bool reflect, bool explode){
		line = (LineRenderer)GetComponent(typeof(LineRenderer));
		boxCollider = (BoxCollider)GetComponent(typeof(BoxCollider));
		headPosition = position;
		tailPosition = position;
		basePosition = position;
		setLinePosition(0, new Vector3(headPosition.x, headPosition.y, -1));
		setLinePosition(1, new Vector3(tailPosition.x, tailPosition.y, -1));
		this.speed = speed;
		this.tailLength = tailLength;
		this.radian = radian;
		this.damage = damage;
		this.lifeTime = lifeTime;
		this.target = target;
		this.unbreakable = unbreakable;
		this.reflect = reflect;
		this.explode = explode;
		headSpeedX = Mathf.Cos(radian) * speed;
		headSpeedY = Mathf.Sin(radian) * speed;
		tailSpeedX = -Mathf.Cos(radian) * tailLength;
		tailSpeedY = -Mathf.Sin(radian) * tailLength;
		posOnMap = new Vector2(MapTiles.mapMoveX, MapTiles.mapMoveY);

		// targetInfo is set only when a target is given, and FixedUpdate looks for a replacement
		// target only when targetInfo is non-null.
		if(target != null)
			targetInfo = (Player) target.GetComponent("Player");

		bulletTime = Time.realtimeSinceStartup;

		boxCollider.enabled = false;
		line.enabled = false;
	}

	/// <summary>
	/// Head, tail and base all start at position, so the line begins with zero length. Velocities
	/// are rebuilt from the new radian, and bulletTime restarts both the homing window and the
	/// lifeTime count.
	/// </summary>
	public virtual void resetBullet (Vector2 position, float radian, GameObject target){
		headPosition = position;
		tailPosition = position;
		basePosition = position;
		setLinePosition(0, new Vector3(headPosition.x, headPosition.y, -1));
		setLinePosition(1, new Vector3(tailPosition.x, tailPosition.y, -1));
		this.radian = radian;
		this.target = target;
		
		if(target != null)
			targetInfo = (Player) target.GetComponent("Player");

		headSpeedX = Mathf.Cos(radian) * speed;
		headSpeedY = Mathf.Sin(radian) * speed;
		tailSpeedX = -Mathf.Cos(radian) * tailLength;
		tailSpeedY = -Mathf.Sin(radian) * tailLength;
		posOnMap = new Vector2(MapTiles.mapMoveX, MapTiles.mapMoveY);

		line.enabled = true;
		boxCollider.enabled = true;
		bulletTime = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Moving the transform with point 0 keeps the object, and so its box collider, at the head.
	/// </summary>
	public virtual void setLinePosition (int index, Vector3 pos){
		line.SetPosition(index, pos);
		if(index == 0)
			line.transform.position = pos;
	}

	public virtual void movePosition (float moveX, float moveY){
		this.moveX += moveX;
		this.moveY += moveY;
	}

	public virtual void OnCollisionEnter (Collision collision){
		GameObject other = collision.gameObject;
		if(other != null && !other.tag.Equals("player") && !other.name.Equals("melee")){
			bool attack = false;
			if(other.tag.Equals("obstacle")){
				Obstacle obstacle = (Obstacle) other.GetComponent("Obstacle");
				if(obstacle != null){
					obstacle.OnDamage(damage);
					attack = true;
				}
			}else{
				Player playerInfo = (Player) other.GetComponent("Player");
				if(playerInfo != null){
					playerInfo.OnDamage(damage);
					attack = true;
				}
			}

			// Nothing more happens if the hit object had no Obstacle or Player component.
			// destroyBullet runs before resetBullet, so a reflecting bullet is enabled again and
			// restarts from the hit object's position at a random angle between -3 and 3.
			if(attack){
				if(!unbreakable)
					destroyBullet();

				if(reflect)
					resetBullet(other.transform.position, Random.Range(-3.0f,3.0f), target);
				
				if(explode)
					createExplodeEffect (other.transform.position, damage);
			}	
		}
	}
	
	public virtual void createExplodeEffect (Vector3 pos, int damage){
		GameObject explosion = new GameObject();
		BoxCollider explodeBox = (BoxCollider)explosion.AddComponent(typeof(BoxCollider));
		Explosion explodeInfo = (Explosion) explosion.AddComponent("Explosion");
		explodeInfo.reset(damage);

		explodeBox.transform.position = pos;
		// BoxCollider.size is a struct property, so each axis is changed on a copy and written
		// back, giving a box 100 by 100 by 5.
		Vector3 explodeBoxSize = explodeBox.size;
		explodeBoxSize.x = 100;
		explodeBox.size = explodeBoxSize;

		explodeBoxSize = explodeBox.size;
		explodeBoxSize.y = 100;
		explodeBox.size = explodeBoxSize;

		explodeBoxSize = explodeBox.size;
		explodeBoxSize.z = 5;
		explodeBox.size = explodeBoxSize;

		explodeEffect = (GameObject)Instantiate(Resources.Load("Effects/pfx/GrenadeExplosion"));
		explodeEffectInfo = (Effect) explodeEffect.AddComponent("Effect");
		explodeEffectInfo.start();
		explodeEffectInfo.setSound("Fire_01");
		explodeEffectInfo.reset2(pos);

		Control.shakeTimer = Time.realtimeSinceStartup;
	}

	public virtual void adjustDirection(){
		Vector2 targetPosition = new Vector2(target.transform.position.x, target.transform.position.y);
		Vector2 dir = targetPosition - headPosition;
		float targetRadian = Mathf.Atan2(dir.y, dir.x);
		float thisRadian = radian;
		float radian1;
		float radian2;

		// Negative angles are wrapped by 2π; radian1 is the counter-clockwise gap and radian2 the
		// clockwise gap.
		if(!(thisRadian >= 0)){
			thisRadian = Mathf.PI*2 +thisRadian;
		}
		
		if(!(targetRadian >= 0)){
			targetRadian = Mathf.PI*2 +targetRadian;
		}

		if(targetRadian < thisRadian || !(targetRadian < Mathf.PI*2)){
			radian1 = targetRadian + Mathf.PI*2 - thisRadian;
		}else{
			radian1 = targetRadian - thisRadian;
		}

		if(targetRadian < 0 || !(targetRadian <= thisRadian)){
			radian2 = thisRadian + Mathf.PI*2 - targetRadian;
		}else{
			radian2 = thisRadian - targetRadian;
		}

		// Turns 0.2 radians toward the smaller gap, or snaps to the target when the gap tested
		// here is under 1. Example: radian -0.5 wraps to about 5.783; a target of 0.5 gives
		// radian1 = 1.0 and radian2 about 5.283, so radian rises to about 5.983.
		if(radian1 < radian2){
			if(radian2 < 1)
				thisRadian = targetRadian;
			else
				thisRadian = thisRadian + 0.2f;
		}else{
			if(radian1 < 1)
				thisRadian = targetRadian;
			else
				thisRadian = thisRadian - 0.2f;
		}

		radian = thisRadian;
		headSpeedX = Mathf.Cos(thisRadian) * speed;
		headSpeedY = Mathf.Sin(thisRadian) * speed;
		tailSpeedX = -Mathf.Cos(thisRadian) * tailLength;
		tailSpeedY = -Mathf.Sin(thisRadian) * tailLength;
	}

	public virtual void FixedUpdate (){
		if(speed > 0 && line.enabled){
			// Steering runs at most every 0.01 seconds of real time. A living target is chased
			// only within two seconds of bulletTime and then dropped. Within that window, a dead
			// target is replaced by Control.playerInfo.findTarget.
			if(Time.realtimeSinceStartup - bulletDirectionCheckTime > 0.01f){
				bulletDirectionCheckTime = Time.realtimeSinceStartup;
				
				if(target != null && targetInfo.health > 0){
					if(Time.realtimeSinceStartup - bulletTime > 2)
						target = null;
					else
						adjustDirection ();
				}else if(targetInfo != null && Time.realtimeSinceStartup - bulletTime <= 2){
					target = Control.playerInfo.findTarget();
					
					if(target != null)
						targetInfo = (Player) target.GetComponent("Player");
				}
			}

			// Cancels map scrolling: if mapMoveX goes from 10 to 15, all three positions shift 5
			// left.
			if(posOnMap.x != MapTiles.mapMoveX){
				distance = MapTiles.mapMoveX - posOnMap.x;
				posOnMap.x = MapTiles.mapMoveX;
				headPosition.x -= distance;
				tailPosition.x -= distance;
				basePosition.x -= distance;
			}

			if(posOnMap.y != MapTiles.mapMoveY){
				distance = MapTiles.mapMoveY - posOnMap.y;
				posOnMap.y = MapTiles.mapMoveY;
				headPosition.y -= distance;
				tailPosition.y -= distance;
				basePosition.y -= distance;
			}
			
			headPosition.x += headSpeedX * Time.deltaTime;
			headPosition.y += headSpeedY * Time.deltaTime;
			
			// The tail stays at the firing point until the head is more than tailLength away, then
			// is held tailLength behind. With radian 0 and tailLength 30, a head at x 40 puts the
			// tail at x 10.
			float checkTailDistance = Vector2.Distance(headPosition, tailPosition);
			if(!(checkTailDistance <= tailLength)){
				tailPosition.x = headPosition.x + tailSpeedX;
				tailPosition.y = headPosition.y + tailSpeedY;
			}

			setLinePosition(0, new Vector3(headPosition.x, headPosition.y, -1));
			setLinePosition(1, new Vector3(tailPosition.x, tailPosition.y, -1));

			// && binds tighter than ||, so the bullet turns off when both ends are off screen or
			// lifeTime has passed.
			if(!screenSize.Contains(headPosition) && !screenSize.Contains(tailPosition) || Time.realtimeSinceStartup - bulletTime > lifeTime)
				destroyBullet();
		}
	}

	public virtual void destroyBullet (){
		boxCollider.enabled = false;
		line.enabled = false;
	}
}
