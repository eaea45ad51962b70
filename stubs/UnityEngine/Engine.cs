// Stand-in for the Unity player's runtime: the frame loop, scenes, prefabs, the game clock and input
// (Engine is the stand-in's own face to the host; Application, Resources, Screen, Time, Input stand in
// for Unity's classes of those names). Only what the game's scripts and the host call. Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Each Frame is one fixed step: Start for any component not yet started, disabled Behaviours
	/// included, which Unity would skip until enabled; then FixedUpdate exactly once, collisions,
	/// Update, queued destroys and any pending level load.
	/// </summary>
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly HashSet<Component> started = new HashSet<Component>();
		static readonly HashSet<(GameObject, GameObject)> touching = new HashSet<(GameObject, GameObject)>();
		internal static int? pendingLevel;
		internal static long frames;

		public static Touch[] Touches = new Touch[0];
		public static bool Escape;
		public static IReadOnlyList<GameObject> Objects { get { return objects.Where(o => !o.destroyed).ToList(); } }

		public static void Reset()
		{
			foreach (GameObject o in objects) o.destroyed = true;
			objects.Clear(); destroyQueue.Clear(); scenes.Clear(); prefabs.Clear(); started.Clear(); touching.Clear();
			pendingLevel = null; frames = 0; Touches = new Touch[0]; Escape = false;
			Application.loadedLevel = 0;
		}

		public static void RegisterScene(int index, Action build) { scenes[index] = build; }
		public static void RegisterPrefab(string path, GameObject prefab) { prefabs[path] = prefab; }
		public static GameObject NewPrefab(string name) { return new GameObject(name, false); }

		public static void LoadScene(int index)
		{
			foreach (GameObject o in objects.Where(o => !o.kept).ToList())
				Remove(o);
			Application.loadedLevel = index;
			BuildScene(index);
		}

		internal static void BuildScene(int index)
		{
			if (!scenes.TryGetValue(index, out Action build))
				throw new InvalidOperationException("no scene " + index);
			build();
		}

		public static void Frame()
		{
			frames++;
			for (bool any = true; any;)
			{
				any = false;
				for (int i = 0; i < objects.Count; i++)
					foreach (Component c in objects[i].Components)
						if (!c.destroyed && started.Add(c))
						{
							any = true;
							Call(c, "Start");
						}
			}
			Each("FixedUpdate");
			Collide();
			Each("Update");
			foreach (Object o in destroyQueue.ToList())
			{
				if (o is GameObject go) Remove(go);
				else if (o is Component c) { c.destroyed = true; c.gameObject.components.Remove(c); }
			}
			destroyQueue.Clear();
			if (pendingLevel is int level)
			{
				pendingLevel = null;
				LoadScene(level);
			}
		}

		static void Remove(GameObject o)
		{
			o.destroyed = true;
			foreach (Component c in o.components) c.destroyed = true;
			objects.Remove(o);
		}

		static void Each(string method)
		{
			foreach (GameObject o in objects.ToList())
				foreach (Component c in o.Components)
					if (!c.destroyed && started.Contains(c) && !(c is Behaviour b && !b.enabled))
						Call(c, method);
		}

		static void Call(Component c, string method, params object[] args)
		{
			MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
				null, args.Select(a => a.GetType()).ToArray(), null);
			if (m == null) return;
			try { m.Invoke(c, args); }
			catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		}

		// Every two live objects with enabled BoxColliders whose boxes overlap in x and y, and did not in
		// the previous frame, get OnCollisionEnter on each of their components; as in Unity, one of
		// the two must have a Rigidbody.
		static void Collide()
		{
			var boxes = objects.Where(o => !o.destroyed)
				.Select(o => (o, box: o.GetComponent<BoxCollider>())).Where(p => p.box != null && p.box.enabled).ToList();
			var now = new HashSet<(GameObject, GameObject)>();
			for (int i = 0; i < boxes.Count; i++)
				for (int j = i + 1; j < boxes.Count; j++)
				{
					if (!Overlap(boxes[i].box, boxes[j].box)
						|| boxes[i].o.GetComponent<Rigidbody>() == null && boxes[j].o.GetComponent<Rigidbody>() == null) continue;
					var pair = (boxes[i].o, boxes[j].o);
					now.Add(pair);
					if (touching.Contains(pair)) continue;
					Hit(pair.Item1, pair.Item2);
					Hit(pair.Item2, pair.Item1);
				}
			touching.Clear();
			touching.UnionWith(now);
		}

		/// <summary>
		/// Boxes ignore z, rotation and any collider center. Only OnCollisionEnter is sent; Unity
		/// also has OnCollisionStay and OnCollisionExit.
		/// </summary>
		static bool Overlap(BoxCollider a, BoxCollider b)
		{
			Vector3 pa = a.transform.position, pb = b.transform.position, sa = a.transform.localScale, sb = b.transform.localScale;
			return Math.Abs(pa.x - pb.x) * 2 < Math.Abs(a.size.x * sa.x) + Math.Abs(b.size.x * sb.x)
				&& Math.Abs(pa.y - pb.y) * 2 < Math.Abs(a.size.y * sa.y) + Math.Abs(b.size.y * sb.y);
		}

		static void Hit(GameObject self, GameObject other)
		{
			if (self.destroyed || other.destroyed) return;
			foreach (Component c in self.Components)
				if (!c.destroyed)
					Call(c, "OnCollisionEnter", new Collision(other));
		}

		internal static Type FindType(string className)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetTypes().FirstOrDefault(x => x.Name == className && typeof(Component).IsAssignableFrom(x));
				if (t != null) return t;
			}
			throw new ArgumentException("no component class " + className);
		}
	}

	public class AsyncOperation
	{
	}

	public static class Application
	{
		public static string persistentDataPath = ".";
		public static int loadedLevel { get; internal set; }
		public static void LoadLevel(int index) { Engine.pendingLevel = index; }
		/// <summary>
		/// Unlike Unity's, the returned operation has no progress or isDone; the level loads at the
		/// end of the frame, just as with LoadLevel.
		/// </summary>
		public static AsyncOperation LoadLevelAsync(int index) { Engine.pendingLevel = index; return new AsyncOperation(); }
		public static void LoadLevelAdditive(int index) { Engine.BuildScene(index); }
	}

	public static class Resources
	{
		static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			if (type.IsAssignableFrom(typeof(GameObject)))
			{
				// The longest registered prefix wins, so any path under Effects/pfx/ gives the one
				// particle prefab, whereas Unity needs the asset's exact path.
				string key = Engine.prefabs.Keys.Where(k => path.StartsWith(k)).OrderByDescending(k => k.Length).FirstOrDefault();
				if (key != null) return Engine.prefabs[key];
			}
			string file = Path.Combine(Folder, path + ".txt");
			if (type.IsAssignableFrom(typeof(TextAsset)) && File.Exists(file))
				return new TextAsset(File.ReadAllText(file));
			string dir = Path.GetDirectoryName(Path.Combine(Folder, path));
			if (type.IsAssignableFrom(typeof(AudioClip)) && Directory.Exists(dir)
				&& Directory.GetFiles(dir, Path.GetFileName(path) + ".*").Length > 0)
				return new AudioClip { name = Path.GetFileName(path) };
			return null;
		}
	}

	public static class Screen
	{
		public static int width = 800;
		public static int height = 480;
	}

	public static class Time
	{
		/// <summary>
		/// This is a fixed 1/30 s per frame, whereas Unity measures real elapsed time.
		/// </summary>
		public static float deltaTime { get { return 1f / 30; } }
		public static float realtimeSinceStartup { get { return (float)(Engine.frames / 30.0); } }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { Escape }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		public static Touch[] touches { get { return Engine.Touches; } }
		public static bool GetKeyDown(KeyCode key) { return key == KeyCode.Escape && Engine.Escape; }
	}
}
