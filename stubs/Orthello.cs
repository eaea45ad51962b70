// Stand-in for the Orthello 2D framework's sprite and view components (OTSprite, OTAnimatingSprite,
// OTView): only the members that the game's scripts call; nothing is drawn. Not Orthello's code.
using UnityEngine;

public class OTSprite : MonoBehaviour
{
	public float _depth;
	public Vector2 _size;
	public int _frameIndex;
}

public class OTAnimatingSprite : OTSprite
{
	public float _collisionSize;
	public bool _transparent;
	public bool _additive;
	public string animation;
	public bool looping;
	public bool isPlaying;

	public void Stop() { isPlaying = false; }
	public void PlayOnce(string name) { animation = name; looping = false; isPlaying = true; }
	public void PlayLoop(string name) { animation = name; looping = true; isPlaying = true; }
}

public class OTView : MonoBehaviour
{
	public Rect _worldBounds;
	public Vector2 _pixelPerfectResolution;
}
