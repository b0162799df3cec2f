// Stand-in for the game engine's immediate-mode GUI (UnityEngine.GUI). Nothing is rendered: each
// frame's controls are recorded (kind, rect on screen, text or texture name) for a host to print,
// and a click point that the host sets for one frame makes the Button, RepeatButton or Toggle whose
// rect holds it answer pressed. Only the members that the viewer calls.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public class GUIStyleState
	{
		public Color textColor = Color.white;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public int fontSize;
	}

	public class GUISkin : Object { }

	public class GUIContent
	{
		public string text = string.Empty;
		public Texture image;
		public GUIContent() { }
	}

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		public class Record
		{
			public string kind;
			public Rect rect;
			public string content;
			public float alpha;
			public override string ToString() { return kind + " " + rect + " " + content + (alpha < 1 ? " alpha " + alpha.ToString("F2") : string.Empty); }
		}

		public static readonly List<Record> drawn = new List<Record>();
		// Screen point in GUI space (origin top left) that is clicked during the next frame.
		public static Vector2? clickPoint;
		public static Color color = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		static Vector2 offset;

		internal static void Reset()
		{
			drawn.Clear();
			clickPoint = null;
			BeginFrame();
		}

		internal static void BeginFrame()
		{
			drawn.Clear();
			color = Color.white;
			matrix = Matrix4x4.identity;
			offset = Vector2.zero;
		}

		internal static void EndFrame() { clickPoint = null; }

		static bool Add(string kind, Rect r, string content)
		{
			r.x += offset.x;
			r.y += offset.y;
			drawn.Add(new Record { kind = kind, rect = r, content = content ?? string.Empty, alpha = color.a });
			return clickPoint.HasValue && r.Contains(clickPoint.Value);
		}

		static string Name(Texture t) { return t == null ? "(none)" : "texture '" + t.name + "' " + t.width + "x" + t.height; }
		static string Name(GUIContent c) { return c.image != null ? Name(c.image) : "'" + c.text + "'"; }

		public static void Label(Rect position, string text) { Add("Label", position, "'" + text + "'"); }
		public static void Label(Rect position, string text, GUIStyle style) { Add("Label", position, "'" + text + "'"); }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { Add("Label", position, Name(content)); }

		public static bool Button(Rect position, string text) { return Add("Button", position, "'" + text + "'"); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Add("Button", position, "'" + text + "'"); }
		public static bool Button(Rect position, GUIContent content, GUIStyle style) { return Add("Button", position, Name(content)); }
		public static bool Button(Rect position, Texture image, GUIStyle style) { return Add("Button", position, Name(image)); }
		public static bool RepeatButton(Rect position, string text) { return Add("RepeatButton", position, "'" + text + "'"); }

		public static bool Toggle(Rect position, bool value, Texture image, GUIStyle style) { return Add("Toggle", position, Name(image) + (value ? " on" : " off")) ? !value : value; }
		public static bool Toggle(Rect position, bool value, string text) { return Add("Toggle", position, "'" + text + "'" + (value ? " on" : " off")) ? !value : value; }

		public static void DrawTexture(Rect position, Texture image) { Add("Texture", position, Name(image)); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { Add("Texture", position, Name(image)); }

		// Calls the window's function with its controls placed relative to the window.
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			Add("Window", clientRect, "'" + text + "'");
			Vector2 old = offset;
			offset = new Vector2(old.x + clientRect.x, old.y + clientRect.y);
			func(id);
			offset = old;
			return clientRect;
		}

		public static void DragWindow() { }
	}

	public static class GUIUtility
	{
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
			float c = (float)System.Math.Cos(angle * Mathf.Deg2Rad), s = (float)System.Math.Sin(angle * Mathf.Deg2Rad);
			Matrix4x4 r = new Matrix4x4 { m00 = c, m01 = -s, m10 = s, m11 = c, m22 = 1, m33 = 1,
				m03 = pivotPoint.x - c * pivotPoint.x + s * pivotPoint.y, m13 = pivotPoint.y - s * pivotPoint.x - c * pivotPoint.y };
			GUI.matrix = r * GUI.matrix;
		}
	}
}
