// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour): only the members that the game's scripts call, doing the real work. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		public virtual string name { get; set; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o is Object other ? this == other : o == null && IsNull(this); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static Object Instantiate(Object original)
		{
			if (original is GameObject go)
				return go.Copy();
			if (original is Component c)
				return c.gameObject.Copy().GetComponent(c.GetType());
			throw new ArgumentException("Instantiate takes a GameObject or a Component");
		}

		public static void Destroy(Object obj) { if (!IsNull(obj)) Engine.destroyQueue.Add(obj); }
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go != null) go.kept = true;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool kept;
		public string tag = "Untagged";
		public override string name { get; set; }
		public Transform transform { get; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool live)
		{
			this.name = name;
			transform = (Transform)AddComponent(typeof(Transform));
			if (live) Engine.objects.Add(this);
		}

		internal GameObject Copy()
		{
			var copy = new GameObject(name + "(Clone)", true) { tag = tag };
			copy.transform.position = transform.position;
			copy.transform.localScale = transform.localScale;
			copy.transform.rotation = transform.rotation;
			foreach (Component c in components)
				if (!(c is Transform))
					copy.Attach(c.CloneFor(copy));
			return copy;
		}

		Component Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		/// <summary>
		/// Unity runs Awake and OnEnable inside AddComponent; this engine never calls them, and the
		/// new component's first call is Start during an engine frame.
		/// </summary>
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			Serialization.FillDefaults(c);
			return Attach(c);
		}
		public Component AddComponent(string className) { return AddComponent(Engine.FindType(className)); }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
		}
		public Component GetComponent(string className)
		{
			return components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == className);
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		internal IEnumerable<Component> Components { get { return components.Where(c => !c.destroyed).ToList(); } }

		public static GameObject Find(string name)
		{
			// Every live object can match; the stub has no inactive objects for Find to skip, as
			// Unity's Find does.
			return Engine.objects.FirstOrDefault(o => !o.destroyed && o.name == name);
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.objects.Where(o => !o.destroyed && o.tag == tag).ToArray();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public Component GetComponent(string className) { return gameObject.GetComponent(className); }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }

		// As Unity's Instantiate: a new component whose saved (public) fields are copies of this one's.
		internal Component CloneFor(GameObject go)
		{
			var copy = (Component)Serialization.CopyFields(this, Activator.CreateInstance(GetType()));
			copy.gameObject = go;
			Serialization.FillDefaults(copy);
			return copy;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
	}

	static class Serialization
	{
		internal static object Copy(object value)
		{
			if (value is Array array)
			{
				var copy = (Array)array.Clone();
				if (array.Rank == 1)
					for (int i = 0; i < copy.Length; i++)
						copy.SetValue(Copy(array.GetValue(i)), i);
				return copy;
			}
			Type type = value?.GetType();
			if (value == null || value is Object || !type.IsClass || !type.IsSerializable || type.GetConstructor(Type.EmptyTypes) == null)
				return value;
			// A List<T> comes back empty, since it has no public fields to copy, whereas Unity's
			// Instantiate copies a serialized list's elements.
			return CopyFields(value, Activator.CreateInstance(type));
		}

		// The saved (public, not [NonSerialized]) fields of one object copied into another of its class.
		internal static object CopyFields(object from, object to)
		{
			// Only public fields are copied. Private [SerializeField] fields, which Unity's
			// Instantiate also copies, keep their initial values in the clone.
			for (Type t = from.GetType(); t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
					if (!f.IsNotSerialized && !f.IsInitOnly)
						f.SetValue(to, Copy(f.GetValue(from)));
			return to;
		}

		// As Unity's loading of saved values does: a null public string field becomes "", and null
		// elements of an array field of a [Serializable] class with a parameterless constructor get a
		// new instance.
		internal static void FillDefaults(object target)
		{
			foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (f.FieldType == typeof(string) && f.IsPublic && !f.IsNotSerialized && f.GetValue(target) == null)
					f.SetValue(target, "");
				Type element = f.FieldType.IsArray ? f.FieldType.GetElementType() : null;
				if (element == null || !element.IsClass || !element.IsSerializable || element.GetConstructor(Type.EmptyTypes) == null
					|| typeof(Object).IsAssignableFrom(element))
					continue;
				var array = f.GetValue(target) as Array;
				if (array == null || array.Rank != 1) continue;
				for (int i = 0; i < array.Length; i++)
					if (array.GetValue(i) == null)
						array.SetValue(Activator.CreateInstance(element), i);
			}
		}
	}
}
