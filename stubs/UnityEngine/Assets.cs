// Stand-in for Unity's engine (not the engine): assets, renderers, sound, animation, cameras,
// colliders and raycasts, resources. It draws nothing, plays nothing and simulates no physics.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Material : Object { }

	public class AudioClip : Object { }

	public class TextAsset : Object
	{
		public string text;
		public override string ToString() { return text; }
	}

	public class AudioSource : Behaviour
	{
		// What it played, for tests to see.
		public List<AudioClip> played { get; } = new List<AudioClip>();
		public void PlayOneShot(AudioClip clip) { played.Add(clip); }
	}

	public class AnimationState
	{
		public float speed = 1f;
	}

	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		string playing;

		public void Play(string animation) { playing = animation; }
		public void Stop() { playing = null; }
		/// <summary>
		/// A played name stays playing until Stop or another Play, while in Unity a clip that is
		/// not looping stops playing when it ends.
		/// </summary>
		public bool IsPlaying(string animation) { return playing == animation; }
		public AnimationState this[string name]
		{
			get
			{
				// An unknown name gets a new state here, unlike Unity, where the indexer gives
				// null for a name with no clip.
				if (!states.TryGetValue(name, out AnimationState state)) states[name] = state = new AnimationState();
				return state;
			}
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
	}

	public class Projector : Behaviour { }

	// An axis-aligned box of size around its transform.
	public class Collider : Component
	{
		public bool enabled = true;
		public Vector3 size = Vector3.one;
	}

	// A plain top-down view: the screen's centre lies under the camera, unitsPerPixel world units a pixel.
	public class Camera : Behaviour
	{
		public float unitsPerPixel = 0.05f;

		public static Camera main
		{
			get
			{
				GameObject g = GameObject.FindWithTag("MainCamera");
				return g == null ? null : g.GetComponent<Camera>();
			}
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Ray(new Vector3(c.x + (position.x - Screen.width / 2f) * unitsPerPixel, c.y, c.z + (position.y - Screen.height / 2f) * unitsPerPixel), Vector3.down);
		}
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			return Raycast(origin, direction, out RaycastHit hit, distance, layerMask);
		}

		// The nearest enabled collider in the mask; one that holds the origin is not hit, as in Unity.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			Vector3 d = direction.normalized;
			float best = float.MaxValue;
			foreach (Collider c in Engine.colliders)
			{
				if (c.destroyed || !c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Vector3 p = c.transform.position;
				float near = float.MinValue, far = float.MaxValue;
				if (!Slab(origin.x, d.x, p.x, c.size.x, ref near, ref far) || !Slab(origin.y, d.y, p.y, c.size.y, ref near, ref far) || !Slab(origin.z, d.z, p.z, c.size.z, ref near, ref far)) continue;
				if (near < 0f || near > far || near > distance || near >= best) continue;
				best = near;
				hitInfo.collider = c;
				hitInfo.point = origin + d * near;
			}
			return hitInfo.collider != null;
		}

		static bool Slab(float o, float d, float centre, float size, ref float near, ref float far)
		{
			float min = centre - size / 2f, max = centre + size / 2f;
			if (Math.Abs(d) < 1e-7f) return o >= min && o <= max;
			float t1 = (min - o) / d, t2 = (max - o) / d;
			near = Math.Max(near, Math.Min(t1, t2));
			far = Math.Min(far, Math.Max(t1, t2));
			return true;
		}
	}

	public static class Resources
	{
		// Reads Resources/<path>.xml beside the program.
		public static Object Load(string path)
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".xml");
			if (!File.Exists(file)) return null;
			return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
		}
	}

	public static class Gizmos
	{
		/// <summary>
		/// Draws nothing; in Unity it draws an icon at center in the Scene view.
		/// </summary>
		public static void DrawIcon(Vector3 center, string name) { }
	}
}
