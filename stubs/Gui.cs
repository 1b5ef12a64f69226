// Stand-in for Unity's immediate-mode GUI (UnityEngine.GUI, GUISkin, GUIStyle): the controls the scripts draw in
// OnGUI are kept for each frame so the host can print the screen, with groups and scroll views offsetting and
// clipping them; a click at a screen point goes to the first button or slider drawn under it. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperRight, MiddleLeft, MiddleCenter, MiddleRight }

	[Serializable]
	public class GUIStyleState
	{
		public Color textColor = Color.black;
		public Texture2D background;
	}

	[Serializable]
	public class GUIStyle
	{
		public Font font;
		public int fontSize;
		public TextAnchor alignment;
		public bool wordWrap;
		public float fixedWidth;
		public float fixedHeight;
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyleState active = new GUIStyleState();
		public RectOffset padding = new RectOffset();

		public GUIStyle() { }

		public GUIStyle(GUIStyle other)
		{
			font = other.font;
			fontSize = other.fontSize;
			alignment = other.alignment;
			wordWrap = other.wordWrap;
			fixedWidth = other.fixedWidth;
			fixedHeight = other.fixedHeight;
			normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
			active = new GUIStyleState { textColor = other.active.textColor, background = other.active.background };
			padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
		}
	}

	public class GUISkin : Object
	{
		public Font font;
		public GUIStyle button = new GUIStyle();
		public GUIStyle label = new GUIStyle();
		public GUIStyle horizontalSlider = new GUIStyle();
		public GUIStyle horizontalSliderThumb = new GUIStyle();
		public GUIStyle verticalScrollbar = new GUIStyle();
	}

	/// <summary>A control drawn in the last frame, in screen pixels (origin at the top left).</summary>
	public class DrawnControl
	{
		public string Kind;
		public Rect Rect;
		public string Text;
		public string Image;
		public float Value;

		public override string ToString()
		{
			string what = Kind == "slider" ? Value.ToString("0.00") : Text != "" ? "\"" + Text.Replace("\n", " ") + "\"" : "";
			if (Image != null) what = (what + " <" + Image + ">").Trim();
			return string.Format("{0} {1} {2}", Kind, what, Rect);
		}
	}

	public static class GUI
	{
		static readonly GUISkin defaultSkin = new GUISkin { name = "default" };
		static GUISkin currentSkin;
		static readonly Stack<Vector2> offsets = new Stack<Vector2>();
		static readonly Stack<Rect> clips = new Stack<Rect>();
		static List<DrawnControl> drawing = new List<DrawnControl>();
		static Vector2? pendingClick;
		static Vector2? click;

		/// <summary>
		/// Here color, backgroundColor and depth are stored but never read, so they don't change
		/// what is recorded, while Unity tints and orders controls by them.
		/// </summary>
		public static Color color = Color.white;
		public static Color backgroundColor = Color.white;
		public static int depth;

		public static GUISkin skin
		{
			get { return currentSkin ?? defaultSkin; }
			set { currentSkin = value; }
		}

		/// <summary>The controls drawn in the last frame, in drawing order.</summary>
		public static List<DrawnControl> Drawn { get; private set; }

		/// <summary>Host: a click (a tap that ends) at a screen point, for the next frame's OnGUI.</summary>
		public static void Click(Vector2 point) { pendingClick = point; }

		static GUI() { Drawn = new List<DrawnControl>(); }

		internal static void BeginFrame()
		{
			click = pendingClick;
			pendingClick = null;
			currentSkin = null;
			offsets.Clear();
			clips.Clear();
			offsets.Push(Vector2.zero);
			clips.Push(new Rect(0, 0, Screen.width, Screen.height));
			drawing = new List<DrawnControl>();
		}

		internal static void EndFrame()
		{
			click = null;
			Drawn = drawing;
		}

		static Rect Absolute(Rect r)
		{
			Vector2 o = offsets.Peek();
			return new Rect(r.x + o.x, r.y + o.y, r.width, r.height);
		}

		static Rect Intersect(Rect a, Rect b)
		{
			float x = Math.Max(a.x, b.x), y = Math.Max(a.y, b.y);
			return new Rect(x, y, Math.Max(0, Math.Min(a.xMax, b.xMax) - x), Math.Max(0, Math.Min(a.yMax, b.yMax) - y));
		}

		static DrawnControl Draw(string kind, Rect r, string text, Texture image, GUIStyle style)
		{
			Rect abs = Absolute(r);
			Rect visible = Intersect(abs, clips.Peek());
			if (style != null && image == null) image = style.normal.background;
			var control = new DrawnControl { Kind = kind, Rect = abs, Text = text ?? "", Image = image == null ? null : image.name };
			if (visible.width > 0 && visible.height > 0) drawing.Add(control);
			return control;
		}

		static bool Clicked(Rect r)
		{
			Rect abs = Absolute(r);
			if (click == null || !abs.Contains(click.Value) || !clips.Peek().Contains(click.Value)) return false;
			click = null;
			return true;
		}

		public static bool Button(Rect position, string text) { return Button(position, text, null, skin.button); }
		public static bool Button(Rect position, Texture image) { return Button(position, "", image, skin.button); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, text, null, style); }

		static bool Button(Rect position, string text, Texture image, GUIStyle style)
		{
			Draw("button", position, text, image, style);
			return Clicked(position);
		}

		public static void Label(Rect position, string text, GUIStyle style) { Draw("label", position, text, null, style); }
		/// <summary>
		/// The style argument is ignored here, so the style's background never replaces the image;
		/// Unity draws the label with the given style.
		/// </summary>
		public static void Label(Rect position, Texture image, GUIStyle style) { Draw("label", position, "", image, null); }
		public static void DrawTexture(Rect position, Texture image) { Draw("texture", position, "", image, null); }

		/// <summary>
		/// Here only a click moves the thumb, to the clicked point; there is no dragging as in
		/// Unity.
		/// </summary>
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			Vector2? at = click;
			if (Clicked(position))
			{
				value = leftValue + (rightValue - leftValue) * Mathf.Clamp01((at.Value.x - Absolute(position).x) / position.width);
			}
			Draw("slider", position, "", null, null).Value = value;
			return value;
		}

		public static void BeginGroup(Rect position)
		{
			Rect abs = Absolute(position);
			offsets.Push(new Vector2(abs.x, abs.y));
			clips.Push(Intersect(abs, clips.Peek()));
		}

		public static void EndGroup()
		{
			offsets.Pop();
			clips.Pop();
		}

		/// <summary>
		/// No scrollbars are drawn and no input scrolls the view here; the position changes only by
		/// clamping to the content, unlike Unity.
		/// </summary>
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical)
		{
			Rect abs = Absolute(position);
			scrollPosition = new Vector2(Mathf.Clamp(scrollPosition.x, 0, Math.Max(0, viewRect.width - position.width)),
				Mathf.Clamp(scrollPosition.y, 0, Math.Max(0, viewRect.height - position.height)));
			offsets.Push(new Vector2(abs.x - scrollPosition.x, abs.y - scrollPosition.y));
			clips.Push(Intersect(abs, clips.Peek()));
			return scrollPosition;
		}

		public static void EndScrollView() { EndGroup(); }
	}
}
