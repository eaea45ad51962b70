/*
 * Plays a particle effect at a point and keeps it fixed to the scrolling map until effectTime
 * seconds pass. start must run before reset or reset2, since it fetches the particle system;
 * setSound is optional and adds a sound. reset re-fires the effect for reuse, while reset2 marks
 * it for destruction once it ends. Update shifts the transform by each change in MapTiles.mapMoveX
 * and mapMoveY and ends the effect when its time is up.
 */
using UnityEngine;

[System.Serializable]
public class Effect : MonoBehaviour {
	public Vector2 posOnMap;
	public float distance;
	
	public ParticleSystem particleEffect;
	public float time = 0;
	public float effectTime = 0;
	public bool ready = false;
	public bool destroy = false;
	
	public string sound = string.Empty;
	
	public SoundPlayer soundPlayer;
	
	public virtual void start() {
		particleEffect = GetComponent(typeof(ParticleSystem)) as ParticleSystem;
		particleEffect.Stop();
		effectTime = 1.5f;
		ready = true;
	}
	
	public virtual void setSound(string sound) {
		AudioSource audio = GetComponent(typeof(AudioSource)) as AudioSource;
		
		if(audio == null)
			audio = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
				   
		// Listeners within 500 units hear the sound at full volume.
		audio.minDistance = 500;
	
		// this.audio refers to the AudioSource found or added above.
		soundPlayer = new SoundPlayer(this.audio);
		// MapTiles.permanentVariable must already be set.
		soundPlayer.setSound(MapTiles.permanentVariable.soundOn);
	
		soundPlayer.loadSound(sound,"Sounds/"+sound);
		this.sound = sound;
	}
	
	public virtual void reset(Vector3 position) {
		Vector3 newPosition = transform.position;
		newPosition.x = position.x;
		newPosition.y = position.y;
		// reset pins z at -0.5; reset2 keeps the current z.
		newPosition.z = -0.5f;
		transform.position = newPosition;
		
		// Later map scrolling is measured from this offset.
		posOnMap = new Vector2(MapTiles.mapMoveX, MapTiles.mapMoveY);
		particleEffect.Stop();
		particleEffect.Play();
		
		ready = false;
		
		// An empty sound means setSound never ran, so soundPlayer is not used.
		if(!sound.Equals(string.Empty))
			soundPlayer.play(sound,true);
		
		// A nonzero time marks the effect as running; Update compares elapsed real time against
		// effectTime.
		time = Time.realtimeSinceStartup;
	}
	
	public virtual void reset2(Vector3 position) {
		Vector3 newPosition = transform.position;
		newPosition.x = position.x;
		newPosition.y = position.y;
		transform.position = newPosition;
		
		posOnMap = new Vector2(MapTiles.mapMoveX, MapTiles.mapMoveY);
		particleEffect.Stop();
		particleEffect.Play();
		
		ready = false;
		
		if(!sound.Equals(string.Empty))
			soundPlayer.play(sound,true);
		
		time = Time.realtimeSinceStartup;
		
		// Update destroys the object once this run ends.
		destroy = true;
	}
	
	public virtual void Update() {
		if(posOnMap.x != MapTiles.mapMoveX) {
			// If mapMoveX goes from 10 to 14, distance is 4 and the effect shifts 4 left, staying
			// with the map content.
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
		
		// Time 0 means idle; setting ready again marks the effect free for another reset.
		if(time > 0 && Time.realtimeSinceStartup-time > effectTime) {
			time = 0;
			ready = true;
			
			particleEffect.Stop();
			
			if(!sound.Equals(string.Empty))
				soundPlayer.stop();
			
			if(destroy)
				destroyObject();
		}
	}
	
	public virtual void destroyObject() {
		Destroy(this);
		Destroy(gameObject);
	}
}
