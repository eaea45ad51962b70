/*
 * Works like Effect, keeping a particle effect fixed to the scrolling map and stopping it after
 * effectTime seconds, but it has no sound or self-destruction, and reset takes the full position
 * including z.
 */
using UnityEngine;

[System.Serializable]
public class Effect2 : MonoBehaviour {
	public Vector2 posOnMap;
	public float distance;
	
	public ParticleSystem particleEffect;
	public float time = 0;
	public float effectTime = 0;
	public bool ready = false;
	
	/// <summary>
	/// Unlike Effect.start, the particle system is not stopped here; this must run before reset.
	/// </summary>
	public virtual void start() {
		particleEffect = GetComponent(typeof(ParticleSystem)) as ParticleSystem;
		
		effectTime = 1.5f;
		ready = true;
	}
	
	public virtual void reset(Vector3 position) {
		transform.position = position;
		
		posOnMap = new Vector2(MapTiles.mapMoveX, MapTiles.mapMoveY);
		particleEffect.Stop();
		particleEffect.Play();
		
		ready = false;
		
		time = Time.realtimeSinceStartup;
	}
	
	public virtual void Update() {
		if(posOnMap.x != MapTiles.mapMoveX) {
			distance = MapTiles.mapMoveX - posOnMap.x;
			posOnMap.x = MapTiles.mapMoveX;
			
			Vector3 newPosition = transform.position;
			newPosition.x -= distance;
			transform.position = newPosition;
		}
		if(posOnMap.y != MapTiles.mapMoveY) {
			distance = MapTiles.mapMoveY - posOnMap.y;
			posOnMap.y = MapTiles.mapMoveY;
			
			Vector3 newPosition = transform.position;
			newPosition.y -= distance;
			transform.position = newPosition;
		}
		
		// Time 0 means idle, and ready marks the effect free for reuse.
		if(time > 0 && Time.realtimeSinceStartup-time > effectTime) {
			time = 0;
			ready = true;
			
			particleEffect.Stop();
		}
	}
}
