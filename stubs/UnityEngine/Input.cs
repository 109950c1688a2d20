// Stand-in for Unity's engine (not the engine): the input devices and the screen, fed by the start or a test.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 position;
	}

	public static class Input
	{
		public static Vector3 mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
		// The touches of the coming frames; a test sets them.
		public static List<Touch> touches = new List<Touch>();
		static bool clickQueued, down;

		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButton(int button) { return button == 0 && down; }

		// Moves the mouse there; the button goes down on the next frame and up at its end.
		public static void Click(Vector3 position)
		{
			mousePosition = position;
			clickQueued = true;
		}

		// As in Unity, the mouse follows the first touch while one is down.
		internal static void BeginFrame()
		{
			down = clickQueued;
			clickQueued = false;
			if (touches.Count > 0) mousePosition = touches[0].position;
		}
		internal static void EndFrame() { down = false; }
		internal static void Reset()
		{
			mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
			touches.Clear();
			clickQueued = down = false;
		}
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
		public static int sleepTimeout;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}
}
