/*
 * Builds the dimming background on Start, and on request builds one bubble GameObject, placed at
 * dockPosition, for the ad the manager returns at index bubbleCount. GetNextAd waits its delay in
 * unscaled time, so the wait still ends while timeScale is 0. It then does nothing if a docked
 * bubble is still waiting or if no ad comes back. The background fades in while activeBubbleCount
 * is above zero. Touching it destroys every launched bubble, and releasing it fades it out once
 * none is left.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AlbeTix.IxviRo.CrossPromotion;

/// <summary>
/// Docks one bubble at a time for the next available ad and dims the screen behind the bubbles
/// that were launched. Lives on the same GameObject as CrossPromotionManager and
/// AdBubbleUIController.
/// </summary>
public class CrossPromotionController : MonoBehaviour {

	public Camera guiCamera;
	public bool Is3D = true;
	[SerializeField] private Vector3 dockPosition = new Vector3(3f, 0f, 0f);

	public List<BubbleController> activeBubbles = new List<BubbleController>();
	public int activeBubbleCount = 0;
	public int bubbleCount = 0;

	private BackgroundController _background;
	private BubbleController _dockedBubble;

	void Start () {
		var background = new GameObject("Background");
		background.transform.parent = transform;
		background.AddComponent<SpriteRenderer>().color = new Color(0f, 0f, 0f, 0f);
		// The collider starts disabled, so the background catches no touch until FadeIn turns it
		// on, as the tests check.
		background.AddComponent<BoxCollider>().enabled = false;
		_background = background.AddComponent<BackgroundController>();

		GetComponent<AdBubbleUIController>().Init();
	}

	public void GetNextAd(float delay) {
		StartCoroutine(DockAfter(delay));
	}

	IEnumerator DockAfter(float delay) {
		var elapsedTime = 0f;
		while(elapsedTime < delay) {
			elapsedTime += Time.unscaledDeltaTime;
			yield return null;
		}
		// Only one bubble waits in the dock at a time.
		if(_dockedBubble && _dockedBubble.docked)
			yield break;

		// The ad index is bubbleCount, which this class only reads. In the tests, the bubble
		// docked after the first launch shows the second url.
		var ad = CrossPromotionManager.GetInstance().GetAd(bubbleCount);
		if(ad == null)
			yield break;

		var bubble = new GameObject("Bubble");
		bubble.transform.parent = transform;
		bubble.transform.localPosition = dockPosition;
		if( Is3D )
			bubble.AddComponent<BoxCollider>();
		else
			bubble.AddComponent<BoxCollider2D>();
		bubble.AddComponent<UnscaledPhysicsObject>();
		bubble.AddComponent<Animator>();
		_dockedBubble = bubble.AddComponent<BubbleController>();
		// Stores what OnTouched returns, which the tests show is the ad's url, or empty for an ad
		// whose image failed to load.
		_dockedBubble.url = ad.OnTouched();
		bubble.AddComponent<AdBubbleEventHandler>();

		var image = new GameObject("Image");
		image.transform.parent = bubble.transform;
		image.AddComponent<SpriteRenderer>().sprite = ad.sprite;
		image.AddComponent<BubbleChildController>();
	}

	public void CheckPopup() {
		if(activeBubbleCount > 0 && !_background.isActive)
			_background.FadeIn(0.5f, 0.8f);
	}

	public void OnBackgroundTouch() {
		if(!_background.isActive)
			return;
		// Destroy only takes effect at the end of the frame, so the list can be cleared right
		// after the loop without the loop seeing removals.
		foreach(var bubble in activeBubbles)
			Destroy(bubble.gameObject);
		activeBubbles.Clear();
		activeBubbleCount = 0;
	}

	public void OnBackgroundRelease() {
		// Fades out only once no launched bubble remains, for example after OnBackgroundTouch has
		// cleared them.
		if(activeBubbleCount <= 0 && _background.isActive)
			_background.FadeOut(0.5f);
	}
}
