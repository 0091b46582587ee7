/*
 * Runs the cross-promotion scene without a device. It builds the same objects that the tests'
 * Scene builds, and gives the plugin stub an ad list made from the command-line pairs. It then
 * reads standard input one line at a time. A line is a touch phase with x and y, a wait in
 * seconds, or a callback sent to the IxviRo object. Every touch or waited frame goes through
 * Frame, which sets Input.touches and then advances Host by one 1/30 s frame.
 */
using System;
using System.Globalization;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using AlbeTix.IxviRo.CrossPromotion;

/// <summary>
/// Does the host's part: loads the scene as Unity would, answers the plugin's ad list, and turns
/// lines of standard input into touches, frames and plugin callbacks.
/// Arguments: pairs of store url and image file.
/// </summary>
static class Program
{
	const float FrameTime = 1f / 30f;

	static void Main(string[] args)
	{
		Screen.width = 800;
		Screen.height = 480;
		Screen.dpi = 160;
		var camera = new GameObject("Camera").AddComponent<Camera>();
		camera.transform.position = new Vector3(0f, 0f, -10f);
		new GameObject("IxviRo").AddComponent<IxviRo>();
		var crossPromotion = new GameObject("CrossPromotion");
		crossPromotion.AddComponent<CrossPromotionManager>();
		crossPromotion.AddComponent<CrossPromotionController>().guiCamera = camera;
		crossPromotion.AddComponent<AdBubbleUIController>();

		var ads = new JArray();
		// Arguments are taken in pairs, so an odd last argument has no image and is skipped: with
		// three arguments only the first pair becomes an ad.
		for (int i = 0; i + 1 < args.Length; i += 2)
			ads.Add(new JObject { { "url", args[i] }, { "imageUrl", new Uri(Path.GetFullPath(args[i + 1])).AbsoluteUri } });
		// Answers is keyed by the plugin method's name, so this compact JSON array is what
		// GetCrossPromotionAds returns to the manager.
		AndroidJavaObject.Answers["GetCrossPromotionAds"] = ads.ToString(Newtonsoft.Json.Formatting.None);

		// Starts as Ended so that a wait before any touch runs frames with no finger down.
		var finger = new Touch { phase = TouchPhase.Ended };
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			switch (words[0])
			{
				case "Began":
				case "Moved":
				case "Ended":
					finger.phase = Enum.Parse<TouchPhase>(words[0]);
					finger.position = new Vector2(Number(words[1]), Number(words[2]));
					Frame(finger);
					break;
				case "wait":
					// Seconds are rounded to whole frames: wait 0.5 gives 15 frames. A finger
					// still down is reported as Stationary on every frame, and a lifted finger
					// gives no touch at all.
					for (int frame = (int)Math.Round(Number(words[1]) / FrameTime); frame > 0; frame--)
					{
						if (finger.phase == TouchPhase.Ended)
							Frame(null);
						else
						{
							finger.phase = TouchPhase.Stationary;
							Frame(finger);
						}
					}
					break;
				case "send":
					// The message argument is optional and defaults to an empty string, as
					// Scene.Send does.
					UnityPlayer.UnitySendMessage("IxviRo", words[1], words.Length > 2 ? words[2] : "");
					break;
				default:
					Console.WriteLine("unknown line: " + line);
					break;
			}
		}
	}

	static void Frame(Touch? touch)
	{
		Input.touches = touch.HasValue ? new[] { touch.Value } : new Touch[0];
		Host.Frame(FrameTime);
	}

	static float Number(string text)
	{
		return float.Parse(text, CultureInfo.InvariantCulture);
	}
}
