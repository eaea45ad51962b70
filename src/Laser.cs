/*
 * Drives a beam fired from a player. The head advances from the player along the shot direction,
 * and the tail follows tailLength behind once the head is far enough. The whole beam moves with
 * the player and restarts when the player's shoot direction changes. createBullet binds the player
 * and components once, resetBullet starts each shot, and FixedUpdate advances and widens the beam.
 * destroyBullet stops it on a hit unless unbreakable, after lifeTime seconds, or when both ends
 * leave the screen rect; ready is false only while a shot is live.
 */
using UnityEngine;

[System.Serializable]
public class Laser : MonoBehaviour {
	
	public LineRenderer line;
	
	public float radian;
	public int speed;
	public int tailLength;
	public int tailSpeed;
	public int damage;
	
	public Vector2 basePosition;
	public Vector2 headPosition;
	public Vector2 tailPosition;
	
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
	
	public float tailSpeedX;
	public float tailSpeedY;
	
	public float bulletDirectionCheckTime;
	
	public Vector2 playerPos;
	public Vector2 posOnMap;
	public float distance;
	
	public GameObject player;
	public Player playerInfo;
	public float totalTime;
	
	public Laser () {
		screenSize = new Rect(-500, -300, 1000, 600);
	}
	
	public int lineWidth;
	public int lineWidthExtra;
	public BoxCollider boxCollider;
	public bool ready;
	
	/// <summary>
	/// Line and collider start disabled, and the target's Player component is fetched only when a
	/// target is given.
	/// </summary>
	public virtual void createBullet ( GameObject player, float radian, int speed, int tailLength, float lifeTime, int damage, string particle, GameObject target, bool unbreakable ) {
		
		this.player = player;
		playerInfo = (Player)player.GetComponent("Player");

		line = (LineRenderer)GetComponent(typeof(LineRenderer));
		line.enabled = false;
		
		boxCollider = (BoxCollider)GetComponent(typeof(BoxCollider));
		boxCollider.enabled = false;
		
		playerPos = basePosition = headPosition = tailPosition = player.transform.position;
		
		lineWidth = 5;
		setLinePosition(0, new Vector3(headPosition.x, headPosition.y, -1));
		setLinePosition(1, new Vector3(tailPosition.x, tailPosition.y, -1));
		
		this.speed = speed;
		this.tailLength = tailLength;
		this.radian = radian;
		this.damage = damage;
		this.lifeTime = lifeTime;
		this.target = target;
		this.unbreakable = unbreakable;
		
		headSpeedX = Mathf.Cos(radian) * speed;
		headSpeedY = Mathf.Sin(radian) * speed;
		
		tailSpeedX = -Mathf.Cos(radian) * tailLength;
		tailSpeedY = -Mathf.Sin(radian) * tailLength;
		
		if ( target != null )
			targetInfo = (Player)target.GetComponent("Player");
		
		bulletTime = Time.realtimeSinceStartup;
		ready = true;
		
	}
	
	/// <summary>
	/// The shot always starts at the owning player's current transform position, with the extra
	/// width cleared and the collider back to 20 by 20.
	/// </summary>
	public virtual void resetBullet ( Vector2 position, float radian ) {
		
		ready = false;
		playerPos = basePosition = headPosition = tailPosition = player.transform.position;
		
		setLinePosition(0, new Vector3(headPosition.x, headPosition.y, -1));
		setLinePosition(1, new Vector3(tailPosition.x, tailPosition.y, -1));

		this.radian = radian;
		
		headSpeedX = Mathf.Cos(radian) * speed;
		headSpeedY = Mathf.Sin(radian) * speed;
		
		tailSpeedX = -Mathf.Cos(radian) * tailLength;
		tailSpeedY = -Mathf.Sin(radian) * tailLength;
		
		lineWidthExtra = 0;
		line.SetWidth(lineWidth, 1);
		
		boxCollider.size = new Vector3(20, 20, 0);
		
		line.enabled = true;
		boxCollider.enabled = true;
		totalTime = 0;
		
		bulletTime = Time.realtimeSinceStartup;
		
	}
	
	public virtual void setLinePosition ( int index, Vector3 pos ) {
		
		line.SetPosition( index, pos );
		
		if ( index == 0 )
			line.transform.position = pos;
		
	}
	
	/// <summary>
	/// Grows by 2 per call and wraps past 20 to 0 (20 becomes 22, then 0). The width therefore
	/// cycles from 5 to 25 and the collider from 20 to 40 over 11 calls.
	/// </summary>
	public virtual void setWidth ( ) {
		
		lineWidthExtra = lineWidthExtra + 2;
		if ( lineWidthExtra > 20 )
			lineWidthExtra = 0;
		
		line.SetWidth(lineWidth + lineWidthExtra, 1);	
		
		boxCollider.size = new Vector3(20 + lineWidthExtra, 20 + lineWidthExtra, 0);
		
	}
	
	public virtual void OnCollisionEnter ( Collision collision ) {
		
		var obj = collision.gameObject;
		var targetFound = false;
		
		if ( obj != null)
			if ( !obj.tag.Equals("player") && !obj.name.Equals("melee") ) {
				
				if ( obj.tag.Equals("obstacle") ) {
					
			    	var obstacle = (Obstacle)obj.GetComponent("Obstacle");
				    if ( obstacle != null ) {
				        obstacle.OnDamage(damage);
				        targetFound = true;
				    }
					
				} else {
					
					var player = (Player)obj.GetComponent("Player");
				    if ( player != null ) {
				        player.OnDamage(damage);
				        targetFound = true;
				    }
					
				}
				
				// Unbreakable beams stay alive after a hit and can keep damaging.
				if ( targetFound && !unbreakable )
					destroyBullet();
				
			}
		
	}
	
	public virtual void FixedUpdate () {
		
		/*If the laser is being used*/
		if ( speed > 0 && line.enabled ) {
		
			var playerCurrentPos = (Vector2)player.transform.position;
		
		    // On re-aim the beam restarts at the player and the head jumps ahead by speed *
		    // totalTime, keeping the length already reached; the tail restarts at the player.
		    if ( radian != playerInfo.playerShootDirection ) {
				
				radian = playerInfo.playerShootDirection;
				playerPos = basePosition = headPosition = tailPosition = player.transform.position;
				
				headSpeedX = Mathf.Cos(radian) * speed;
				headSpeedY = Mathf.Sin(radian) * speed;
				
				tailSpeedX = -Mathf.Cos(radian) * tailLength;
				tailSpeedY = -Mathf.Sin(radian) * tailLength;
				
				headPosition.x = headPosition.x + headSpeedX * totalTime;
				headPosition.y = headPosition.y + headSpeedY * totalTime;
				
			}
			else {
				
				// Facing the same way, every point moves by the player's movement, so the beam
				// travels with the player.
				if ( playerPos.x != playerCurrentPos.x ) {
					
					distance = playerCurrentPos.x - playerPos.x;
					playerPos.x = playerCurrentPos.x;
					
					headPosition.x = headPosition.x + distance;
					tailPosition.x = tailPosition.x + distance;
					basePosition.x = basePosition.x + distance;
					
				}
				
				if ( playerPos.y != playerCurrentPos.y ) {
					
					distance = playerCurrentPos.y - playerPos.y;
					playerPos.y = playerCurrentPos.y;
					
					headPosition.y = headPosition.y + distance;
					tailPosition.y = tailPosition.y + distance;
					basePosition.y = basePosition.y + distance;
					
				}
			
			}

	            headPosition.x = headPosition.x + headSpeedX * Time.deltaTime;
		        headPosition.y = headPosition.y + headSpeedY * Time.deltaTime;

				totalTime += Time.deltaTime;
				
				var headDistance = Vector2.Distance(headPosition, basePosition);
				// The tail stays at the base until the head is more than tailLength away; after
				// that it sits exactly tailLength behind the head.
				if ( headDistance > tailLength ) {
						tailPosition.x = headPosition.x + tailSpeedX;
						tailPosition.y = headPosition.y + tailSpeedY;
					
				}
				
				setLinePosition(0, new Vector3(headPosition.x, headPosition.y, -1));
				setLinePosition(1, new Vector3(tailPosition.x, tailPosition.y, -1));
				
				/*increase width by time*/
				if ( Time.realtimeSinceStartup - bulletTime > 1 )
				    setWidth();
				
			// && binds tighter than ||, so the shot ends when both ends are outside the -500..500
			// by -300..300 rect, or when it is older than lifeTime.
			if ( !screenSize.Contains(headPosition) && !screenSize.Contains(tailPosition) || Time.realtimeSinceStartup - bulletTime > lifeTime )
				destroyBullet();
			
		}
		
	}
	
	public virtual void destroyBullet ( ) {

		ready = true;
		boxCollider.enabled = false;
		line.enabled = false;
		
	}

	
}
