/*
 * Keeps a damageable block fixed to a scrolling map. Init runs once: it caches the collider and
 * sprite and sizes the sprite before computing rect. placeOnMap sets full health, the position and
 * the current map scroll. Each Update moves the block against any change in MapTiles.mapMoveX or
 * mapMoveY and refreshes rect, and OnDamage destroys the block when its health reaches 0.
 */
using UnityEngine;
using System;

[System.Serializable]
public partial class Obstacle : MonoBehaviour
{
	public bool started;
	public BoxCollider box;
	public Rect rect;
	public Vector2 posOnMap;
	public bool update;
	public float distance;
	public int health;
	public OTSprite otSprite;
	
	virtual public void Init()
	{
		if (started == false)
		{
			started = true;
			box = (BoxCollider) GetComponent(typeof(BoxCollider));
			otSprite = (OTSprite) GetComponent("OTSprite");
			otSprite._depth = - 1;
			updateScale();
			updateRect();
		}
	}
	
	public virtual void updateScale()
	{
		// localScale is read in 800x480 layout units, so 100 on a 1280-wide screen gives 160
		// pixels.
		int sizeX = (int) (gameObject.transform.localScale.x * Constants.screenWidth / 800);
		int sizeY = (int) (gameObject.transform.localScale.y * Constants.screenHeight / 480);
		otSprite._size = new Vector2(sizeX, sizeY);
	}
	
	/// <summary>
	/// World units are screen pixels centred on 0 with y up, so rect is the sprite's box with x, y at
	/// its bottom-left corner, as Rect.Contains reads it in Control.collideObstacle. For example, a
	/// 100x60 sprite at (50, 40) gives (0, 10, 100, 60).
	/// </summary>
	public virtual void updateRect()
	{
		rect = new Rect(transform.position.x - otSprite._size.x / 2, transform.position.y - otSprite._size.y / 2, otSprite._size.x, otSprite._size.y);
	}
	
	public virtual void placeOnMap(Vector2 pos)
	{
		health = 100;
		Vector3 position = transform.position;
		position.x = pos.x;
		transform.position = position;
		position = transform.position;
		position.y = pos.y;
		transform.position = position;
		// Recording the scroll now means Update moves the block only by scrolling done after
		// placement.
		posOnMap.x = MapTiles.mapMoveX;
		posOnMap.y = MapTiles.mapMoveY;
		updateRect();
	}
	
	public virtual void OnDamage(int dmg)
	{
		if (health > 0)
		{
			health -= dmg;
			if (health <= 0)
			{
				health = 0;
				// The tag is cleared at once because Destroy takes effect later in the frame, so
				// tag checks made before then no longer treat the block as an obstacle; 30-point
				// hits take 100 health to 70, 40, 10, then 0.
				this.gameObject.tag = "Untagged";
				Destroy(this);
				Destroy(this.gameObject);
			}
		}
	}
	
	public virtual void Update()
	{
		update = false;
		if (posOnMap.x != MapTiles.mapMoveX)
		{
			// A rise of 5 in mapMoveX moves the block 5 to the left, so it keeps its place on the
			// map.
			distance = MapTiles.mapMoveX - posOnMap.x;
			posOnMap.x = MapTiles.mapMoveX;
			Vector3 position = transform.position;
			position.x = (transform.position.x - distance);
			transform.position = position;
			update = true;
		}
		if (posOnMap.y != MapTiles.mapMoveY)
		{
			distance = MapTiles.mapMoveY - posOnMap.y;
			posOnMap.y = MapTiles.mapMoveY;
			Vector3 position = transform.position;
			position.y = (transform.position.y - distance);
			transform.position = position;
			update = true;
		}
		updateRect();
	}
	
}
