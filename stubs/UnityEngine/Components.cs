// Stand-in for Unity's built-in components and assets (Transform, GUITexture, GUIText, AudioSource,
// AudioClip, TextAsset, ParticleSystem, LineRenderer, BoxCollider, Rigidbody, MeshRenderer, Collision):
// only the members that the game's scripts call. Nothing is drawn or heard. Not Unity's code.
using System;

namespace UnityEngine
{
	public class Transform : Component
	{
		public Vector3 position;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Quaternion rotation = Quaternion.identity;
	}

	public class GUITexture : Behaviour
	{
		public Rect pixelInset;
	}

	public class GUIText : Behaviour
	{
		public string text = "";
		public Vector2 pixelOffset;
	}

	public class AudioClip : Object
	{
	}

	public class TextAsset : Object
	{
		public string text { get; }
		public TextAsset(string text) { this.text = text; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float minDistance = 1;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying stays true until Stop, whereas Unity's turns false when a clip that isn't
		/// looping ends.
		/// </summary>
		public void Play() { isPlaying = clip != null || isPlaying; }
		public void Stop() { isPlaying = false; }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class LineRenderer : Component
	{
		public bool enabled = true;
		public Vector3[] positions = new Vector3[2];
		public float startWidth, endWidth;
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
	}

	public class BoxCollider : Component
	{
		public bool enabled = true;
		public Vector3 size = new Vector3(1, 1, 1);
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeAll = 126
	}

	public class Rigidbody : Component
	{
		public bool useGravity = true;
		public bool isKinematic;
		public RigidbodyConstraints constraints;
		/// <summary>
		/// Nothing here applies velocity or gravity, unlike Unity's physics: a body moves only when
		/// a script sets its position.
		/// </summary>
		public Vector3 velocity;
	}

	public class MeshRenderer : Component
	{
		public bool enabled = true;
	}

	public class Collision
	{
		public GameObject gameObject { get; }
		public Collision(GameObject other) { gameObject = other; }
	}
}
