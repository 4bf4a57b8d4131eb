// Stand-in for the Unity engine: input, levels, the immediate GUI, screen, time and the log. The
// host presses keys, clicks buttons and sets sliders for the next frame, and reads what was drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Alpha0,
		Alpha1,
		Alpha2,
		F
	}

	public static class Input
	{
		internal static HashSet<string> m_Pressed = new HashSet<string>();

		/// <summary>
		/// For the host: the key is down on the next frame.
		/// </summary>
		public static void Press(string name)
		{
			m_Pressed.Add(name);
		}

		public static bool GetKeyDown(string name)
		{
			return m_Pressed.Contains(name);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return GetKeyDown(key.ToString().Replace("Alpha", "").ToLowerInvariant());
		}
	}

	public static class Application
	{
		/// <summary>
		/// For the host: the names of the levels, by index.
		/// </summary>
		public static string[] levelNames = new string[0];
		public static int loadedLevel;

		/// <summary>
		/// Only the level index changes: scenes are not written, so no scene is loaded.
		/// </summary>
		public static void LoadLevel(int index)
		{
			loadedLevel = index;
		}

		public static void LoadLevel(string name)
		{
			int index = Array.IndexOf(levelNames, name);
			if (index < 0)
			{
				Debug.Log("Level '" + name + "' couldn't be loaded");
				return;
			}
			LoadLevel(index);
		}
	}

	public static class GUI
	{
		static List<string> m_Drawing = new List<string>();
		static int m_Slider;
		static string m_Click;
		static Dictionary<int, float> m_Slides = new Dictionary<int, float>();

		/// <summary>
		/// What the last frame drew, a line each.
		/// </summary>
		public static List<string> m_Drawn = new List<string>();

		/// <summary>
		/// For the host: the button with this text is clicked on the next frame.
		/// </summary>
		public static void Click(string text)
		{
			m_Click = text;
		}

		/// <summary>
		/// For the host: the index-th slider drawn on the next frame (from 0) is set to value.
		/// </summary>
		public static void Slide(int index, float value)
		{
			m_Slides[index] = value;
		}

		internal static void Reset()
		{
			BeginFrame();
			EndFrame();
		}

		internal static void BeginFrame()
		{
			m_Drawing = new List<string>();
			m_Slider = 0;
		}

		internal static void EndFrame()
		{
			m_Drawn = m_Drawing;
			m_Click = null;
			m_Slides.Clear();
		}

		public static void Label(Rect position, string text)
		{
			m_Drawing.Add("label: " + text);
		}

		public static void Label(Rect position, Texture image)
		{
			m_Drawing.Add("label: [" + (image == null ? "no image" : image.name) + "]");
		}

		public static bool Button(Rect position, string text)
		{
			m_Drawing.Add("button: " + text);
			return text == m_Click;
		}

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			if (m_Slides.TryGetValue(m_Slider, out float set))
			{
				value = set;
			}
			m_Drawing.Add("slider " + m_Slider++ + ": " + value + " (" + leftValue + " to " + rightValue + ")");
			return value;
		}
	}

	public static class Screen
	{
		public static int width = 1024;
	}

	public static class Time
	{
		public static float deltaTime;
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}
}
