/*
 * Drives the scene set up by Scene with frames and with taps at screen pixels, and checks each
 * stage of a bubble's life. An ad list is fetched on each server callback, yet only one bubble
 * docks. An ad counts only once its image decodes. A press on the dock launches the bubble and the
 * next ad docks. A moved finger drags the bubble, and a tap pops it and opens its url about a
 * second later even while paused. The background dims the screen and dismisses bubbles. Screen
 * point (544, 240) is the dock: 400 + 3 × 48 across, and the middle of the screen vertically.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using AlbeTix.IxviRo.CrossPromotion;
using Xunit;

public class CrossPromotionTests : Scene
{
	/// <summary>
	/// Reads the Animator's "state" integer: the tests expect 1 after a launch press and 2 after a
	/// pop.
	/// </summary>
	static int State(BubbleController bubble) { return bubble.GetComponent<Animator>().GetInteger("state"); }

	[Fact]
	public void AdsAreSetUpOnceWhenThePluginHasThem()
	{
		// With no ad list in Answers, nothing docks.
		Wait(2 * Step);
		Assert.Empty(Bubbles);

		AndroidJavaObject.Answers["GetCrossPromotionAds"] = AdList("https://store/a", "https://store/b");
		Send("onAdsServerRequestCompleted");
		Wait(2 * Step);
		var bubble = Bubbles.Single();
		Assert.Equal("https://store/a", bubble.url);
		Assert.True(bubble.docked);

		Send("onAdsServerRequestCompleted");
		Wait(2 * Step);
		// Two server callbacks give exactly two requests to the plugin. The dock still holds a
		// single bubble, because DockAfter skips while a docked bubble waits.
		Assert.Equal(2, AndroidJavaObject.Calls.Count(call => call == "GetCrossPromotionAds()"));
		Assert.Single(Bubbles);
	}

	[Fact]
	public void AnAdIsAvailableOnlyOnceItsImageDownloads()
	{
		var notImage = Path.Combine(Path.GetTempPath(), "not-an-image.png");
		File.WriteAllText(notImage, "not an image");
		var ads = new[] { new CrossPromotionAd("https://store/a", FileUrl("ad.png")), new CrossPromotionAd("https://store/b", FileUrl("missing.png")),
			new CrossPromotionAd("https://store/c", "file://" + notImage) };
		int callbacks = 0;
		foreach (var ad in ads)
			controller.StartCoroutine(ad.DownloadImage(() => callbacks++));
		// One frame is enough: the WWW stub reads the file when it is constructed, and each
		// coroutine resumes once after its yield.
		Host.Frame(Step);

		Assert.Equal(3, callbacks);
		// A missing file and a file that is not an image both still invoke the callback. Both
		// leave the ad unavailable, and OnTouched returns an empty url for them.
		Assert.Equal(new[] { true, false, false }, ads.Select(ad => ad.IsAvailable()));
		Assert.Equal(new[] { "https://store/a", "", "" }, ads.Select(ad => ad.OnTouched()));
	}

	[Fact]
	public void APressLaunchesTheDockedBubbleAndTheNextAdDocks()
	{
		var bubble = StartWithAds("https://store/a", "https://store/b");
		Tap(544f, 240f);

		Assert.Equal(1, controller.activeBubbleCount);
		Assert.Equal(new[] { bubble }, controller.activeBubbles);
		// The launch shows within the same tap: state 1 and scale 1.5, and the background is up
		// because activeBubbleCount is 1.
		Assert.Equal(1, State(bubble));
		Assert.Equal(1.5f, bubble.transform.localScale.x);
		Assert.True(Background.isActive);
		// The launched bubble leaves the dock between 0.25 and 0.375 seconds after the tap. The
		// next ad docks within another 0.75 seconds, at (3, 0, 0) again.
		Wait(0.25f);
		Assert.True(bubble.docked);
		Wait(0.125f);
		Assert.False(bubble.docked);
		Assert.Single(Bubbles);

		Wait(0.75f);
		Assert.True(bubble.GetComponentInChildren<BubbleChildController>().transform.eulerAngles.z > 10f);
		var next = Bubbles.Single(other => other != bubble);
		Assert.True(next.docked);
		Assert.Equal("https://store/b", next.url);
		Assert.Equal(new Vector3(3f, 0f, 0f), next.transform.position);
	}

	[Fact]
	public void ABubbleFollowsAFingerThatMovesPastTheThreshold()
	{
		var bubble = StartWithAds("https://store/a");
		Touch(TouchPhase.Began, 544f, 240f);
		var launch = bubble.physicsObject.velocity;
		// A move of 15 pixels leaves the launch velocity unchanged. Moving on to y = 400 passes
		// the threshold, and the bubble settles near the finger: 160 pixels above the middle is
		// 160 / 48, about 3.33 units.
		Touch(TouchPhase.Moved, 544f, 255f);
		Assert.Equal(launch, bubble.physicsObject.velocity);

		Touch(TouchPhase.Moved, 544f, 400f);
		Wait(2f);
		Assert.True((bubble.transform.position - new Vector3(3f, 160f / 48f, 0f)).magnitude < 0.1f);
	}

	[Fact]
	public void ATapPopsAFloatingBubbleAndOpensItsUrlASecondLaterWhilePaused()
	{
		// Scaled time stays at zero here, so the bubble drifting off and the url opening after
		// about a second show that both run on unscaled time.
		Time.timeScale = 0f;
		var bubble = StartWithAds("https://store/a");
		Tap(544f, 240f);
		Wait(0.5f);
		var from = bubble.transform.position;
		Assert.True((from - new Vector3(3f, 0f, 0f)).magnitude > 0.1f);
		Tap(bubble);
		Tap(bubble);

		Assert.Equal(2, State(bubble));
		Assert.True(bubble.popped);
		Assert.Equal(0, controller.activeBubbleCount);
		Assert.False(Background.isActive);
		Wait(0.875f);
		Assert.Empty(Application.openedUrls);
		Wait(0.25f);
		Assert.Equal("https://store/a", Application.openedUrls.Single());
		// The popped bubble's GameObject is destroyed once its url has opened.
		Assert.True(bubble == null);

		var docked = Bubbles.Single();
		// A tap on the newly docked bubble only launches it: 1.5 seconds later it has not popped
		// and no second url has opened.
		Tap(544f, 240f);
		Wait(1.5f);
		Assert.False(docked.popped);
		Assert.Single(Application.openedUrls);
	}

	[Fact]
	public void ATouchOffTheBubblesDismissesThemOnlyWhileTheBackgroundIsUp()
	{
		var bubble = StartWithAds("https://store/a");
		// (50, 50) hits no bubble, and with the background down the docked bubble stays in place.
		Tap(50f, 50f);
		Assert.True(bubble.docked && bubble);
		Assert.False(Background.isActive);

		Tap(544f, 240f);
		Wait(0.5f);
		// A press on the raised background destroys the launched bubble in that same frame, but
		// the background stays up until the release.
		Touch(TouchPhase.Began, 50f, 50f);
		Assert.True(bubble == null);
		Assert.Empty(controller.activeBubbles);
		Assert.Equal(0, controller.activeBubbleCount);
		Assert.True(Background.isActive);
		Touch(TouchPhase.Ended, 50f, 50f);
		Assert.False(Background.isActive);
	}

	[Fact]
	public void TheBackgroundFadesAndTheBubblesImageTurns()
	{
		Wait(Step);
		var sprite = Background.GetComponent<SpriteRenderer>();
		Background.FadeIn(0.5f, 0.8f);
		Assert.True(Background.collider.enabled);
		Wait(0.75f);
		// Alpha changes linearly in time. Half of FadeOut takes 0.8 to 0.4, and half of FadeIn
		// takes 0.4 to 0.6, so each fade starts from the current alpha and uses its full duration.
		Assert.Equal(0.8f, sprite.color.a, 4);
		Background.FadeOut(0.5f);
		Wait(0.25f);
		Assert.Equal(0.4f, sprite.color.a, 4);
		Background.FadeIn(0.5f, 0.8f);
		Wait(0.25f);
		Assert.Equal(0.6f, sprite.color.a, 4);

		var image = new GameObject("Image");
		image.transform.parent = new GameObject("Bubble").transform;
		image.transform.localPosition = new Vector3(1f, 0f, 0f);
		// Rotate(true) turns the image about its parent's origin: after 3 seconds a point at (1,
		// 0) sits at (0, 1), and the image has turned 90 degrees.
		image.AddComponent<BubbleChildController>().Rotate(true);
		Wait(3f);
		Assert.Equal(0f, image.transform.position.x, 3);
		Assert.Equal(1f, image.transform.position.y, 3);
		Assert.Equal(90f, image.transform.eulerAngles.z, 3);
	}

	[Fact]
	public void In2DModeAPressAndATapGoThroughPhysics2D()
	{
		// Set before StartWithAds, because Is3D is read when the controller builds each bubble.
		controller.Is3D = false;
		var bubble = StartWithAds("https://store/a");
		Tap(544f, 240f);
		Assert.Equal(1, State(bubble));
		Wait(0.5f);
		Tap(bubble);
		Assert.Equal(2, State(bubble));
		Assert.True(bubble.popped);
	}
}
