// Stand-in for Unity's engine (not the engine): IMGUI as a text screen. Each label's text and each
// drawn texture's name and rect go to standard output on the first frame that shows them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public class GUISkin : Object { }

	public class GUIContent
	{
		public static GUIContent none = new GUIContent();
	}

	public static class GUI
	{
		public static GUISkin skin;
		static HashSet<string> shown = new HashSet<string>(), showing = new HashSet<string>();

		internal static void BeginFrame() { showing.Clear(); }
		internal static void EndFrame() { HashSet<string> last = shown; shown = showing; showing = last; }
		internal static void Reset() { shown.Clear(); showing.Clear(); }

		static void Show(string line)
		{
			if (showing.Add(line) && !shown.Contains(line)) Console.WriteLine(line);
		}

		public static void Label(Rect position, string text) { Show(text); }
		public static void DrawTexture(Rect position, Texture image) { DrawTexture(position, image, ScaleMode.StretchToFill); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { Show("[" + (image == null ? "none" : image.name) + " " + position + "]"); }
		public static bool Button(Rect position, GUIContent content) { return Clicked(position); }
		public static bool Button(Rect position, string text)
		{
			Show("[" + text + " " + position + "]");
			return Clicked(position);
		}

		// GUI y grows downward from the top; the mouse's y grows upward from the bottom.
		static bool Clicked(Rect position)
		{
			return Input.GetMouseButtonDown(0) && position.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
		}
	}
}
