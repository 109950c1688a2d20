// Stand-in for Unity's engine (not the engine): objects, game objects, components and transforms.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }

		public static Object Instantiate(Object original) { return Engine.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, position, rotation); }
		public static void Destroy(Object obj) { if (obj != null) Engine.toDestroy.Add(obj); }

		public static T[] FindObjectsOfType<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (GameObject g in Engine.objects) if (!g.destroyed) foreach (Component c in g.components) if (c is T t && !c.destroyed) found.Add(t);
			return found.ToArray();
		}
		public static T FindObjectOfType<T>() where T : Component
		{
			T[] found = FindObjectsOfType<T>();
			return found.Length > 0 ? found[0] : null;
		}
	}

	public sealed class GameObject : Object
	{
		public string tag = "Untagged";
		public int layer;
		public Transform transform;
		internal List<Component> components = new List<Component>();
		internal bool prefab;

		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool isPrefab)
		{
			this.name = name;
			prefab = isPrefab;
			if (!prefab) Engine.objects.Add(this);
			transform = new Transform();
			Attach(transform);
		}

		public GameObject gameObject { get { return this; } }

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components) if (c is T t && !c.destroyed) return t;
			return null;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			Attach(c);
			Engine.Added(c);
			return c;
		}

		internal void Attach(Component c)
		{
			c.go = this;
			c.name = name;
			components.Add(c);
			if (!prefab) Engine.Track(c);
		}

		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindWithTag(string tag)
		{
			return Engine.objects.Find(o => !o.destroyed && o.tag == tag);
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }

		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> found = new List<T>();
			Collect(transform, found);
			return found.ToArray();
		}

		static void Collect<T>(Transform t, List<T> found) where T : Component
		{
			foreach (Component c in t.go.components) if (c is T x && !c.destroyed) found.Add(x);
			foreach (Transform child in t.kids) Collect(child, found);
		}

		// Calls the method on each component of the object; one that returns IEnumerator runs as a coroutine.
		public void SendMessage(string methodName)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb) Engine.Call(mb, methodName);
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;
		/// <summary>
		/// The setter here only stores the flag. In Unity, changing enabled also calls OnEnable or
		/// OnDisable.
		/// </summary>
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public object StartCoroutine(string methodName) { return Engine.StartNamed(this, methodName, null, false); }
		public object StartCoroutine(string methodName, object value) { return Engine.StartNamed(this, methodName, value, true); }
		public object StartCoroutine(IEnumerator routine) { return Engine.Start(this, routine, null); }
		public void StopCoroutine(string methodName) { Engine.Stop(this, methodName); }
	}

	public class Transform : Component
	{
		internal Vector3 localPos;
		internal Quaternion localRot = Quaternion.identity;
		internal Transform parentT;
		internal List<Transform> kids = new List<Transform>();

		/// <summary>
		/// There is no scale in this stub, so parent scale never enters world positions, unlike
		/// Unity, where a parent's scale does.
		/// </summary>
		public Vector3 position
		{
			get { return parentT == null ? localPos : parentT.position + parentT.rotation * localPos; }
			set { localPos = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * (value - parentT.position); }
		}

		public Quaternion rotation
		{
			get { return parentT == null ? localRot : parentT.rotation * localRot; }
			set { localRot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public IEnumerable<Transform> children { get { return kids; } }

		// Keeps the world position and rotation, as Unity does; a child of a prefab becomes part of it.
		public Transform parent
		{
			get { return parentT; }
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				if (parentT != null) parentT.kids.Remove(this);
				parentT = value;
				if (value != null)
				{
					value.kids.Add(this);
					if (value.go.prefab && !go.prefab) Engine.MakePrefab(go);
				}
				position = p;
				rotation = r;
			}
		}
	}
}
