// Stand-in for Unity's value types, assets, audio, PlayerPrefs and the other engine services the game calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Imitates the Unity types the game and tests use, sending audio, text and logs to the
	/// console.
	/// </summary>
	public struct Vector3
	{
		public float x, y, z;
		public static readonly Vector3 zero = new Vector3(), one = new Vector3 { x = 1f, y = 1f, z = 1f };
	}

	public struct Quaternion
	{
		public static readonly Quaternion identity = new Quaternion();
	}

	public struct Color
	{
		public float a;
	}

	public static class Mathf
	{
		public static float Floor(float f) { return (float)Math.Floor(f); }
	}

	public static class Random
	{
		static System.Random s_random = new System.Random();
		public static float Range(float min, float max) { return min + (float)s_random.NextDouble() * (max - min); }
		public static int Range(int min, int max) { return s_random.Next(min, max); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine(message); }
	}

	public static class Application
	{
		public static void Quit() { Environment.Exit(0); }
	}

	public static class PlayerPrefs
	{
		static string FilePath { get { return Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt"); } }

		/// <summary>
		/// Unlike Unity's per-platform store, prefs are key=value lines in a text file beside the
		/// program, read again on every call.
		/// </summary>
		static Dictionary<string, string> Load()
		{
			return File.Exists(FilePath) ? File.ReadAllLines(FilePath).Select(l => l.Split('=')).ToDictionary(l => l[0], l => l[1]) : new Dictionary<string, string>();
		}

		public static int GetInt(string key, int defaultValue)
		{
			string value;
			return Load().TryGetValue(key, out value) ? int.Parse(value) : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Dictionary<string, string> prefs = Load();
			prefs[key] = value.ToString();
			File.WriteAllLines(FilePath, prefs.Select(p => p.Key + "=" + p.Value));
		}
	}

	public class TextAsset : Object
	{
		public string text { get; private set; }
		public TextAsset(string text) { this.text = text; }
	}

	// A blank clip: silence of the given length.
	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Component
	{
		public AudioClip clip;
		float m_end;

		public bool isPlaying { get { return Time.unscaledTime < m_end; } }

		public void Play()
		{
			if (clip == null) return;
			Console.WriteLine(gameObject.name + " plays " + clip.name);
			m_end = Time.unscaledTime + clip.length;
		}
	}

	public class Texture : Object { }

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { }
		/// <summary>
		/// Pixels are dropped here, while Unity keeps them in the texture.
		/// </summary>
		public void SetPixels(Color[] colors) { }
		public void Apply() { }
	}

	// The camera is never opened: it has no pixels.
	public class WebCamTexture : Texture
	{
		public int width, height;
		public Color[] GetPixels() { return new Color[width * height]; }
	}

	public enum TouchScreenKeyboardType { Default }

	// The native keyboard is never opened here.
	public class TouchScreenKeyboard
	{
		public bool active, done;
		public string text;

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type, bool autocorrection, bool multiline, bool secure, bool alert, string placeholder)
		{
			return new TouchScreenKeyboard { text = text };
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { Player.s_nextScene = sceneName; }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Component
	{
		public Color color;
	}

	public class Text : Graphic
	{
		string m_text = string.Empty;

		public string text
		{
			get { return m_text; }
			set
			{
				value = value ?? string.Empty;
				// Unlike Unity, a changed value on an active object is also printed as name:
				// value.
				if (value != m_text && gameObject.activeInHierarchy) Console.WriteLine(gameObject.name + ": " + value);
				m_text = value;
			}
		}
	}

	public class RawImage : Graphic
	{
		public Texture texture;
	}

	public class Button : Component { }
}
