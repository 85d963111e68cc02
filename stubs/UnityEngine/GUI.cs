/*
 * Part of the plain stand-in of the Unity engine: the immediate-mode GUI (GUI, GUILayout, GUISkin,
 * GUIStyle, GUIContent). Nothing is drawn. Each OnGUI pass records what it shows (kind, text,
 * tooltip, state, alpha) in StandInScreen; the player's commands (click, hover, type, slide) act on
 * the controls of the next pass by their text or their order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public enum TextAnchor { MiddleLeft, MiddleRight }

	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
	}

	public class GUIContent
	{
		public string text = "";
		public Texture image;
		public string tooltip = "";
		public GUIContent(string text) { this.text = text; }
		public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
		public GUIContent(Texture image) { this.image = image; }
	}

	public class GUIStyle
	{
		public string name = "";
		public float fixedWidth;
		public int fontSize;
		public TextAnchor alignment;
		public RectOffset border = new RectOffset();

		// Lines of text (explicit breaks, then wrapping at half the font size a character) times the line height.
		public float CalcHeight(GUIContent content, float width)
		{
			// Unity measures text with the style's font. Here each character counts as half the
			// font size wide, so 40 characters at size 16 in a 200-wide style with no border take
			// ceil(320 / 200) = 2 lines, giving a height of 32.
			float size = fontSize > 0 ? fontSize : 16;
			float inner = width - border.left - border.right;
			if (inner <= 0) inner = width;
			int lines = 0;
			foreach (string line in (content == null || content.text == null ? "" : content.text).Split('\n'))
				lines += inner > 0 ? Math.Max(1, (int)Math.Ceiling(line.Length * size * 0.5f / inner)) : 1;
			return lines * size + border.top + border.bottom;
		}

		public static implicit operator GUIStyle(string styleName) { return GUI.skin.GetStyle(styleName); }
	}

	public class GUISkin : ScriptableObject
	{
		public GUIStyle[] customStyles = new GUIStyle[0];

		public GUIStyle GetStyle(string styleName)
		{
			if (customStyles != null)
				foreach (GUIStyle s in customStyles)
					if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			Debug.LogError("Unable to find style '" + styleName + "' in skin '" + name + "'");
			return new GUIStyle { name = styleName ?? "" };
		}
	}

	public static class GUI
	{
		static GUISkin current, fallback;
		public static Color color = Color.white;
		public static int depth;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static string tooltip = "";

		public static GUISkin skin
		{
			get
			{
				if (current != null) return current;
				// The fallback skin has no styles, so a name such as "button" logs an error and
				// gets an empty style, where Unity's built-in skin would find it.
				if (fallback == null) { fallback = ScriptableObject.CreateInstance<GUISkin>(); fallback.name = "default"; }
				return fallback;
			}
			set { current = value; }
		}

		public static void Label(Rect position, string text, GUIStyle style = null) { StandInScreen.Show("Label", text, "", null); }
		public static void Box(Rect position, string text, GUIStyle style = null) { StandInScreen.Show("Box", text, "", null); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode = ScaleMode.StretchToFill) { StandInScreen.Show("Texture", StandInScreen.NameOf(image), "", null); }
	}

	public static class GUILayout
	{
		/// <summary>
		/// The layout calls only count nesting depth, which EndPass checks for balance. No
		/// rectangles are laid out, unlike Unity.
		/// </summary>
		public static void BeginArea(Rect screenRect) { StandInScreen.layoutDepth++; }
		public static void EndArea() { StandInScreen.layoutDepth--; }
		public static void BeginHorizontal() { StandInScreen.layoutDepth++; }
		public static void EndHorizontal() { StandInScreen.layoutDepth--; }
		public static void BeginVertical() { StandInScreen.layoutDepth++; }
		public static void EndVertical() { StandInScreen.layoutDepth--; }
		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }

		public static void Label(string text, GUIStyle style = null) { StandInScreen.Show("Label", text, "", null); }
		public static void Label(Texture image, GUIStyle style = null) { StandInScreen.Show("Label", StandInScreen.NameOf(image), "", null); }
		public static void Label(GUIContent content, GUIStyle style = null) { StandInScreen.Show("Label", StandInScreen.TextOf(content), content.tooltip, null); }
		public static void Box(string text, GUIStyle style = null) { StandInScreen.Show("Box", text, "", null); }
		public static void Box(GUIContent content, GUIStyle style = null) { StandInScreen.Show("Box", StandInScreen.TextOf(content), content.tooltip, null); }

		public static bool Button(string text, GUIStyle style = null) { return Button(new GUIContent(text), style); }
		public static bool Button(GUIContent content, GUIStyle style = null)
		{
			string text = StandInScreen.TextOf(content);
			bool pressed = StandInScreen.Pressed(text);
			StandInScreen.Show("Button", text, content.tooltip, null);
			return pressed;
		}

		public static bool Toggle(bool value, string text) { return Toggle(value, new GUIContent(text)); }
		public static bool Toggle(bool value, GUIContent content)
		{
			string text = StandInScreen.TextOf(content);
			if (StandInScreen.Pressed(text)) value = !value;
			StandInScreen.Show("Toggle", text, content.tooltip, value ? "on" : "off");
			return value;
		}

		public static int SelectionGrid(int selected, string[] texts, int xCount) { return SelectionGrid(selected, Array.ConvertAll(texts, t => new GUIContent(t)), xCount); }
		/// <summary>
		/// xCount is ignored because nothing is laid out; a click selects the first entry whose
		/// text matches.
		/// </summary>
		public static int SelectionGrid(int selected, GUIContent[] contents, int xCount)
		{
			for (int i = 0; i < contents.Length; i++)
				if (StandInScreen.Pressed(StandInScreen.TextOf(contents[i]))) { selected = i; break; }
			for (int i = 0; i < contents.Length; i++)
				StandInScreen.Show("Grid", StandInScreen.TextOf(contents[i]), contents[i].tooltip, i == selected ? "selected" : null);
			return selected;
		}

		public static string TextField(string text, int maxLength = -1)
		{
			string typed = StandInScreen.Typed();
			if (typed != null) text = typed;
			if (maxLength >= 0 && text.Length > maxLength) text = text.Substring(0, maxLength);
			StandInScreen.Show("TextField", text, "", null);
			return text;
		}

		public static float HorizontalSlider(float value, float leftValue, float rightValue)
		{
			float? slid = StandInScreen.Slid();
			if (slid.HasValue) value = Math.Clamp(slid.Value, Math.Min(leftValue, rightValue), Math.Max(leftValue, rightValue));
			StandInScreen.Show("Slider", null, "", value.ToString("0.00", CultureInfo.InvariantCulture));
			return value;
		}
	}

	// The stand-in screen: the record of the last OnGUI pass and the player's actions on it.
	public static class StandInScreen
	{
		public class Shown { public string kind, text, tooltip, state; public float alpha; }

		public static List<Shown> Current = new List<Shown>();
		static List<Shown> building = new List<Shown>();
		internal static int layoutDepth;
		static bool unbalancedReported;

		static List<string> pendingClicks = new List<string>(), clicks = new List<string>();
		static string hover;
		static bool hoverUnchecked, hoverSeen;
		static int pendingTypeN, typeN, pendingSlideN, slideN, textFields, sliders;
		static string pendingType, type;
		static float pendingSlide, slide;

		public static void Click(string text) { pendingClicks.Add(text ?? ""); }
		public static void Hover(string text) { hover = text; hoverUnchecked = text != null; }
		public static void Type(int n, string text) { pendingTypeN = n; pendingType = text ?? ""; }
		public static void Slide(int n, float value) { pendingSlideN = n; pendingSlide = value; }

		public static void BeginPass()
		{
			building = new List<Shown>();
			GUI.tooltip = "";
			GUI.depth = 0;
			layoutDepth = textFields = sliders = 0;
			hoverSeen = false;
			clicks = pendingClicks; pendingClicks = new List<string>();
			typeN = pendingTypeN; type = pendingType; pendingTypeN = 0; pendingType = null;
			slideN = pendingSlideN; slide = pendingSlide; pendingSlideN = 0;
		}

		// Each behaviour's OnGUI starts from the default colour, matrix and skin, as in the engine.
		public static void BeginScript()
		{
			GUI.color = Color.white;
			GUI.matrix = Matrix4x4.identity;
			GUI.skin = null;
		}

		public static void EndPass()
		{
			Current = building;
			foreach (string c in clicks) Host.Print("click: nothing shows \"" + c + "\"");
			if (type != null) Host.Print("type: no text field " + typeN + " shows");
			if (slideN > 0) Host.Print("slide: no slider " + slideN + " shows");
			if (hoverUnchecked && !hoverSeen) Host.Print("hover: nothing shows \"" + hover + "\"");
			hoverUnchecked = false;
			clicks.Clear(); type = null; slideN = 0;
			if (layoutDepth != 0 && !unbalancedReported) { unbalancedReported = true; Debug.LogWarning("GUILayout: Begin and End calls do not balance (" + layoutDepth + ")"); }
		}

		public static string Describe()
		{
			var lines = new List<string>();
			foreach (Shown s in Current)
			{
				string line = s.kind;
				if (s.text != null) line += " " + (s.text == "" ? "\"\"" : OneLine(s.text));
				if (s.state != null) line += " " + s.state;
				if (s.alpha < 1) line += " alpha=" + Math.Max(0, s.alpha).ToString("0.00", CultureInfo.InvariantCulture);
				lines.Add(line);
			}
			return string.Join("\n", lines);
		}

		internal static string TextOf(GUIContent content)
		{
			if (content == null) return "";
			if (!string.IsNullOrEmpty(content.text) || content.image == null) return content.text ?? "";
			return NameOf(content.image);
		}

		internal static string NameOf(Texture image) { return image != null ? image.name ?? "" : ""; }

		internal static void Show(string kind, string text, string tooltip, string state)
		{
			var s = new Shown { kind = kind, text = kind == "Slider" ? null : text ?? "", tooltip = tooltip ?? "", state = state, alpha = GUI.color.a };
			building.Add(s);
			if (hover != null && s.text != null && Matches(s.text, hover)) { GUI.tooltip = s.tooltip; hoverSeen = true; }
		}

		internal static bool Pressed(string text)
		{
			int i = clicks.FindIndex(c => Matches(text ?? "", c));
			if (i < 0) return false;
			clicks.RemoveAt(i);
			return true;
		}

		internal static string Typed()
		{
			if (++textFields != typeN || type == null) return null;
			string t = type; type = null;
			return t;
		}

		internal static float? Slid()
		{
			if (++sliders != slideN) return null;
			slideN = 0;
			return slide;
		}

		static string OneLine(string text) { return text.Replace("\r", "").Replace("\n", "\\n"); }

		static bool Matches(string shown, string wanted)
		{
			return shown == wanted || shown.Trim() == wanted.Trim() || OneLine(shown).Trim() == wanted.Trim();
		}
	}
}
