// Stand-in for Unity's engine (not the engine): the player loop, coroutines, Instantiate's copy,
// levels, time and the log. The start or a test runs frames with Engine.Frame or Engine.Run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Collider> colliders = new List<Collider>();
		internal static List<Object> toDestroy = new List<Object>();
		static List<Routine> routines = new List<Routine>();
		static List<MonoBehaviour> pendingAwake;
		static Dictionary<int, Action> levels = new Dictionary<int, Action>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static int? pendingLevel;
		internal static int loadedLevel = -1;

		public static int frameCount { get; private set; }
		// What the game logged as an exception; a test fails on it.
		public static readonly List<string> errors = new List<string>();

		class Routine
		{
			public MonoBehaviour owner;
			public string name;
			public Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public int kind; // 0 next frame, 1 seconds, 2 end of frame
			public int frame;
			public double until;
			public bool done;
		}

		public static void RegisterLevel(int index, Action build) { levels[index] = build; }

		// A prefab: an object that no level holds; it gets no Awake, Start or Update.
		public static GameObject Prefab(string name) { return new GameObject(name, true); }

		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds / Time.deltaTime);
			for (int i = 0; i < frames; i++) Frame();
		}

		public static void Frame()
		{
			frameCount++;
			Time.elapsed += Time.deltaTime;
			Input.BeginFrame();
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.destroyed && mb.awoken && !mb.started && mb.enabled) { mb.started = true; Call(mb, "Start"); }
			// Start, Update and OnGUI are the only per-frame callbacks here; Unity also calls
			// FixedUpdate and LateUpdate.
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.destroyed && mb.started && mb.enabled) Call(mb, "Update");
			Resume(false);
			GUI.BeginFrame();
			// OnGUI runs once a frame here, whereas Unity calls it at least twice a frame, for
			// layout and repaint, and again for each input event.
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.destroyed && mb.awoken && mb.enabled) Call(mb, "OnGUI");
			GUI.EndFrame();
			Resume(true);
			DestroyPending();
			if (pendingLevel.HasValue) LoadNow(pendingLevel.Value);
			Input.EndFrame();
		}

		// Back to an empty world at time 0 (tests start from here).
		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray()) DestroyNow(g);
			objects.Clear(); behaviours.Clear(); colliders.Clear(); routines.Clear(); toDestroy.Clear(); errors.Clear();
			pendingLevel = null; loadedLevel = -1; frameCount = 0;
			Time.elapsed = 0;
			Input.Reset();
			GUI.Reset();
		}

		static void LoadNow(int index)
		{
			pendingLevel = null;
			foreach (GameObject g in objects.ToArray()) if (g.transform.parentT == null) DestroyNow(g);
			Compact();
			loadedLevel = index;
			pendingAwake = new List<MonoBehaviour>();
			levels[index]();
			List<MonoBehaviour> awake = pendingAwake;
			pendingAwake = null;
			foreach (MonoBehaviour mb in awake) Awake(mb);
		}

		internal static void Track(Component c)
		{
			if (c is MonoBehaviour mb) behaviours.Add(mb);
			if (c is Collider col) colliders.Add(col);
		}

		internal static void Added(Component c)
		{
			if (c.go.prefab || !(c is MonoBehaviour mb)) return;
			if (pendingAwake != null) pendingAwake.Add(mb);
			else Awake(mb);
		}

		static void Awake(MonoBehaviour mb)
		{
			if (mb.awoken || mb.destroyed) return;
			mb.awoken = true;
			Call(mb, "Awake");
		}

		internal static void MakePrefab(GameObject g)
		{
			g.prefab = true;
			objects.Remove(g);
			foreach (Component c in g.components)
			{
				if (c is MonoBehaviour mb) { behaviours.Remove(mb); if (pendingAwake != null) pendingAwake.Remove(mb); }
				if (c is Collider col) colliders.Remove(col);
			}
			foreach (Transform t in g.transform.kids) MakePrefab(t.go);
		}

		// Calls a callback by name; an exception is logged and the loop goes on, as in Unity.
		internal static void Call(MonoBehaviour mb, string name)
		{
			MethodInfo m = Find(mb.GetType(), name, 0);
			if (m == null) return;
			object result;
			try { result = m.Invoke(mb, null); }
			catch (TargetInvocationException e) { LogException(e.InnerException); return; }
			if (result is IEnumerator routine) Start(mb, routine, name);
		}

		static MethodInfo Find(Type type, string name, int parameters)
		{
			if (methods.TryGetValue((type, name + parameters), out MethodInfo found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == parameters) { found = m; break; }
			return methods[(type, name + parameters)] = found;
		}

		internal static void LogException(Exception e)
		{
			errors.Add(e.ToString());
			Console.WriteLine("Exception: " + e);
		}

		internal static object StartNamed(MonoBehaviour mb, string name, object value, bool withValue)
		{
			MethodInfo m = Find(mb.GetType(), name, withValue ? 1 : 0);
			if (m == null) throw new UnityException("Coroutine '" + name + "' couldn't be started");
			IEnumerator routine;
			try { routine = (IEnumerator)m.Invoke(mb, withValue ? new[] { value } : null); }
			catch (TargetInvocationException e) { LogException(e.InnerException); return null; }
			return Start(mb, routine, name);
		}

		// Runs at once up to its first yield.
		internal static object Start(MonoBehaviour mb, IEnumerator routine, string name)
		{
			Routine r = new Routine { owner = mb, name = name };
			r.stack.Push(routine);
			routines.Add(r);
			Step(r);
			return r;
		}

		internal static void Stop(MonoBehaviour mb, string name)
		{
			foreach (Routine r in routines) if (r.owner == (object)mb && r.name == name) r.done = true;
		}

		static void Step(Routine r)
		{
			while (!r.done)
			{
				IEnumerator top = r.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { LogException(e); r.done = true; return; }
				if (r.done) return;
				if (!more)
				{
					r.stack.Pop();
					if (r.stack.Count == 0) r.done = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { r.stack.Push(nested); continue; }
				if (y is WaitForSeconds w) { r.kind = 1; r.until = Time.elapsed + w.seconds - 1e-6; }
				else if (y is WaitForEndOfFrame) { r.kind = 2; r.frame = frameCount; }
				else { r.kind = 0; r.frame = frameCount + 1; }
				return;
			}
		}

		static void Resume(bool endOfFrame)
		{
			foreach (Routine r in routines.ToArray())
			{
				if (r.done || r.owner.destroyed) continue;
				bool due = endOfFrame
					? r.kind == 2 && r.frame <= frameCount
					: (r.kind == 0 && r.frame <= frameCount) || (r.kind == 1 && Time.elapsed >= r.until);
				if (due) Step(r);
			}
			routines.RemoveAll(r => r.done || r.owner.destroyed);
		}

		static void DestroyPending()
		{
			if (toDestroy.Count == 0) return;
			Object[] list = toDestroy.ToArray();
			toDestroy.Clear();
			foreach (Object o in list)
			{
				if (o is GameObject g) DestroyNow(g);
				else if (o is Component c && !c.destroyed) { CallOnDestroy(c); c.destroyed = true; c.go.components.Remove(c); }
			}
			Compact();
		}

		// Takes the children along, stops the coroutines and calls OnDestroy.
		static void DestroyNow(GameObject g)
		{
			if (g.destroyed) return;
			foreach (Transform child in g.transform.kids.ToArray()) DestroyNow(child.go);
			foreach (Component c in g.components) { CallOnDestroy(c); c.destroyed = true; }
			g.destroyed = true;
			if (g.transform.parentT != null) g.transform.parentT.kids.Remove(g.transform);
			objects.Remove(g);
		}

		static void CallOnDestroy(Component c)
		{
			if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy");
		}

		static void Compact()
		{
			behaviours.RemoveAll(b => b.destroyed);
			colliders.RemoveAll(c => c.destroyed);
			routines.RemoveAll(r => r.done || r.owner.destroyed);
		}

		// Instantiate: a new instance of each component, then its serialized fields copied;
		// references inside the copied hierarchy point at the copy's own objects.
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).go;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<(Component, Component)> pairs = new List<(Component, Component)>();
			GameObject copy = CopyTree(source, null, map, pairs);
			copy.name = source.name + "(Clone)";
			copy.transform.localPos = position ?? source.transform.position;
			copy.transform.localRot = rotation ?? source.transform.rotation;
			foreach ((Component from, Component to) in pairs) CopyFields(from, to, map);
			foreach ((Component from, Component to) in pairs) Added(to);
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.layer = source.layer;
			map[source] = copy;
			map[source.transform] = copy.transform;
			if (parent != null)
			{
				copy.transform.parentT = parent;
				parent.kids.Add(copy.transform);
				copy.transform.localPos = source.transform.localPos;
				copy.transform.localRot = source.transform.localRot;
			}
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(n);
				map[c] = n;
				pairs.Add((c, n));
			}
			foreach (Transform child in source.transform.kids) CopyTree(child.go, copy.transform, map, pairs);
			return copy;
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly && Serialized(f.FieldType))
						f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		static bool Serialized(Type t)
		{
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return Serialized(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(t.GetGenericArguments()[0]);
			return t.IsClass && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType;
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			if (value == null || value is string || value is ValueType) return value;
			if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			if (value is Array a)
			{
				Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
				return n;
			}
			if (value is IList list)
			{
				IList n = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) n.Add(CopyValue(item, map));
				return n;
			}
			object copy = RuntimeHelpers.GetUninitializedObject(value.GetType());
			CopyFields(value, copy, map);
			return copy;
		}
	}

	public static class Time
	{
		internal static double elapsed;
		public static float time { get { return (float)elapsed; } }
		/// <summary>
		/// Fixed and writable here, unlike Unity, where deltaTime is read-only and measured each
		/// frame.
		/// </summary>
		public static float deltaTime = 0.1f;
	}

	public static class Application
	{
		/// <summary>
		/// A writable field here, unlike Unity, where persistentDataPath is a read-only property
		/// chosen by the platform.
		/// </summary>
		public static string persistentDataPath = System.IO.Path.Combine(AppContext.BaseDirectory, "data", "persistent");
		public static int loadedLevel { get { return Engine.loadedLevel; } }
		// The level is built at the end of this frame.
		public static void LoadLevel(int index) { Engine.pendingLevel = index; }
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WaitForEndOfFrame { }

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : Attribute
	{
		public RangeAttribute(float min, float max) { }
	}
}
