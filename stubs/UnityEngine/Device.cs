// Stand-in for the Unity engine (not Unity's code): input, screen, time, preferences, logging,
// downloads and sprites. There is no renderer: sprites, colours and animator values are only kept.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using StbImageSharp;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		public static Touch[] touches = new Touch[0];
	}

	public static class Screen
	{
		public static int width, height;
		public static float dpi;
	}

	public static class Time
	{
		public static float unscaledDeltaTime, deltaTime;
		public static float timeScale = 1f;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class Application
	{
		public static List<string> openedUrls = new List<string>();
		public static void OpenURL(string url)
		{
			// Only logs and records the url, whereas Unity hands it to the system to open.
			Debug.Log("Application.OpenURL " + url);
			openedUrls.Add(url);
		}
	}

	public static class PlayerPrefs
	{
		internal static Dictionary<string, string> values = new Dictionary<string, string>();
		public static void SetString(string key, string value) { values[key] = value; }
		public static string GetString(string key, string defaultValue) { return values.TryGetValue(key, out var value) ? value : defaultValue; }
	}

	public class SerializeField : Attribute { }

	public static class Gizmos
	{
		/// <summary>
		/// Empty body: nothing is drawn, whereas Unity draws a wire box in the Scene view.
		/// </summary>
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public class Texture2D : Object
	{
		public int width, height;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Sprite : Object
	{
		/// <summary>
		/// Ignores every argument and returns a blank sprite, whereas Unity builds one from the
		/// texture region.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return new Sprite(); }
	}

	public class SpriteRenderer : Component
	{
		public Color color = new Color(1f, 1f, 1f, 1f);
		public Sprite sprite;
	}

	public class Animator : Behaviour
	{
		Dictionary<string, int> integers = new Dictionary<string, int>();
		public void SetInteger(string name, int value) { integers[name] = value; }
		public int GetInteger(string name) { return integers.TryGetValue(name, out var value) ? value : 0; }
	}

	/// <summary>Downloads at once; the coroutine that yields it still waits one frame.</summary>
	public class WWW : IDisposable
	{
		static HttpClient http = new HttpClient();
		byte[] bytes;
		public string error;

		public WWW(string url)
		{
			try
			{
				bytes = url.StartsWith("file://") ? File.ReadAllBytes(new Uri(url).LocalPath) : http.GetByteArrayAsync(url).Result;
			}
			catch (Exception e)
			{
				error = e.GetBaseException().Message;
			}
		}

		public Texture2D texture
		{
			get
			{
				var image = ImageResult.FromMemory(bytes, ColorComponents.RedGreenBlueAlpha);
				return new Texture2D(image.Width, image.Height);
			}
		}

		public void Dispose()
		{
			bytes = null;
		}
	}
}
