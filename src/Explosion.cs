/*
 * An explosion that damages what it touches and keeps its place on the scrolling map. reset sets
 * its damage, the current map offset and a start time; Update subtracts each later map scroll from
 * its position and destroys it a second after reset.
 */
using UnityEngine;

[System.Serializable]
public class Explosion : MonoBehaviour {
	public int damage;
	public Vector2 posOnMap;
	public float distance;
	public float destroyTime;
	
	public virtual void  reset (int dmg)
	{
		damage = dmg;
		posOnMap = new Vector2(MapTiles.mapMoveX,MapTiles.mapMoveY);
		destroyTime = Time.realtimeSinceStartup;
	}
	
	public virtual void  OnCollisionEnter (Collision collision)
	{
		GameObject other = collision.gameObject;
		if(other != null)
		{			
			// Contact with a player-tagged object or one named melee does nothing; obstacles take
			// damage, other objects only if they have a Player component.
			if(!other.tag.Equals("player") && !other.name.Equals("melee"))
			{
				if(other.tag.Equals("obstacle"))
				{
					Obstacle obs = (Obstacle)other.GetComponent("Obstacle");
					obs.OnDamage(damage);
				}
				else
				{
					Player player = (Player)other.GetComponent("Player");
					if(player != null)
						player.OnDamage(damage);
				}	
			}
		}
	}
	
	public virtual void  Update ()
	{
		if(posOnMap.x != MapTiles.mapMoveX)
		{
			distance = MapTiles.mapMoveX - posOnMap.x;
			posOnMap.x = MapTiles.mapMoveX;
			Vector3 position = transform.position;
			position.x -= distance;
			transform.position = position;
		}
		if(posOnMap.y != MapTiles.mapMoveY)
		{
			distance = MapTiles.mapMoveY - posOnMap.y;
			posOnMap.y = MapTiles.mapMoveY;
			Vector3 position = transform.position;
			position.y -= distance;
			transform.position = position;
		}
		// destroyTime stays 0 until reset runs, so an explosion never reset never removes itself.
		if(destroyTime > 0 && ((Time.realtimeSinceStartup) - destroyTime) > 1)
		{
			destroy();
		}
	}
	
	public virtual void  destroy ()
	{
		Destroy(this);
		Destroy(gameObject);
	}
}
