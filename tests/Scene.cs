/*
 * Every test class derives from Scene, so each test gets a fresh Host, the same objects the
 * example builds, and helpers that feed touches and fixed frames. Test parallelization is turned
 * off for the assembly because Host, Input and the stubs keep static state shared by all tests.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using AlbeTix.IxviRo.CrossPromotion;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The scene as the example loads it (800 × 480 at 160 dpi, 48 pixels a world unit, the dock at
/// screen (544, 240)), with the device's touches and frames.
/// </summary>
public class Scene
{
	/// <summary>
	/// 1/32 is exact in binary, so the steps that Wait adds up carry no rounding error.
	/// </summary>
	protected const float Step = 1f / 32f;
	protected readonly IxviRo ixviRo;
	protected readonly CrossPromotionController controller;

	public Scene()
	{
		// Clears the objects, coroutines, answers and calls left over from the previous test
		// before the scene is rebuilt.
		Host.Reset();
		Screen.width = 800;
		Screen.height = 480;
		Screen.dpi = 160;
		var camera = new GameObject("Camera").AddComponent<Camera>();
		camera.transform.position = new Vector3(0f, 0f, -10f);
		ixviRo = new GameObject("IxviRo").AddComponent<IxviRo>();
		var crossPromotion = new GameObject("CrossPromotion");
		crossPromotion.AddComponent<CrossPromotionManager>();
		controller = crossPromotion.AddComponent<CrossPromotionController>();
		controller.guiCamera = camera;
		crossPromotion.AddComponent<AdBubbleUIController>();
	}

	protected static string FileUrl(string file)
	{
		return new Uri(Path.Combine(AppContext.BaseDirectory, file)).AbsoluteUri;
	}

	protected static string AdList(params string[] urls)
	{
		return new JArray(urls.Select(url => new JObject { { "url", url }, { "imageUrl", FileUrl("ad.png") } })).ToString();
	}

	/// <summary>Starts the scene with ads whose images download; the first bubble docks.</summary>
	protected BubbleController StartWithAds(params string[] urls)
	{
		AndroidJavaObject.Answers["GetCrossPromotionAds"] = AdList(urls);
		// Two steps are enough for the list to load, the image to download and the first bubble to
		// dock. Single then fails if anything other than exactly one bubble exists.
		Wait(2 * Step);
		return Bubbles.Single();
	}

	protected static BubbleController[] Bubbles { get { return UnityEngine.Object.FindObjectsOfType<BubbleController>(); } }
	protected static BackgroundController Background { get { return UnityEngine.Object.FindObjectsOfType<BackgroundController>().Single(); } }

	protected static void Touch(TouchPhase phase, float x, float y)
	{
		Input.touches = new[] { new Touch { phase = phase, position = new Vector2(x, y) } };
		Host.Frame(Step);
		// After the frame, a finger that was not lifted stays down as Stationary at the same
		// point, so later Waits keep holding it. An Ended touch leaves no touches.
		Input.touches = phase == TouchPhase.Ended ? new Touch[0] : new[] { new Touch { phase = TouchPhase.Stationary, position = new Vector2(x, y) } };
	}

	protected static void Tap(float x, float y)
	{
		Touch(TouchPhase.Began, x, y);
		Touch(TouchPhase.Ended, x, y);
	}

	protected static void Tap(BubbleController bubble)
	{
		var position = bubble.transform.position;
		// Converts world to screen for this camera, at 48 pixels a unit from the centre (400,
		// 240): a bubble at x = 3 is tapped at x = 544.
		Tap(400f + position.x * 48f, 240f + position.y * 48f);
	}

	protected static void Wait(float seconds)
	{
		// Runs ceil(seconds / Step) frames: Wait(0.25f) runs 8 frames and Wait(0.3f) runs 10.
		for (float time = 0f; time < seconds; time += Step)
			Host.Frame(Step);
	}

	protected static void Send(string method, string message = "")
	{
		UnityPlayer.UnitySendMessage("IxviRo", method, message);
	}
}
