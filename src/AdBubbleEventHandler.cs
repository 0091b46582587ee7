/*
 * Drives one promotional bubble through press, drag and pop. It works with the BubbleController on
 * the same object and the CrossPromotionController on its parent. The first OnPointerDown pushes
 * the bubble and registers it as active with the controller, and 0.3 unscaled seconds later
 * GetNext undocks it. After that, OnPointerHold steers the bubble and OnClick pops it.
 */
using UnityEngine;
using System.Collections;

public class AdBubbleEventHandler : MonoBehaviour {

	public string url;

	private BubbleController _bubble;

	/// <summary>
	/// Looked up on first use and cached; Unity's bool test on a destroyed component is false, so a
	/// destroyed one would be fetched again.
	/// </summary>
	private BubbleController bubble {
		get {
			if(!_bubble) { _bubble = GetComponent<BubbleController>(); }
			return _bubble;
		}
	}
	private bool clicked = false;

	void Awake() {
		clicked = false;
	}

	public void OnPointerUp() {
	}

	public void OnClick()  {
		// Only an undocked bubble can be popped, and only once. Opening the url and destroying the
		// bubble both run one unscaled second after the pop animation state (2) is set.
		if(!bubble.docked && !bubble.popped) {
			StartCoroutine(WaitRealSeconds(1f, "OpenURL"));
			
			StartCoroutine(WaitRealSeconds(1f, "DestroySelf"));
			bubble.GetComponent<Animator>().SetInteger("state", 2);
			bubble.popped = true;

			var controller = transform.parent.GetComponent<CrossPromotionController>();
			controller.activeBubbles.Remove(bubble);
			controller.activeBubbleCount --;
			if(controller.activeBubbleCount <= 0)
				controller.OnBackgroundRelease();
		}
	}
	private Vector3 lastPoint;
	public void OnPointerDown() {
		if(!clicked) {
			// Aims the push at the parent's origin with up to 2 units of random jitter per axis,
			// scaled by the bubble's world scale; e.g. at local (3,0), with no jitter and scale 1,
			// the velocity is (-1.8,0).
			var dispersionForce = (-transform.localPosition + new Vector3(UnityEngine.Random.Range(-2f, 2f), UnityEngine.Random.Range(-2f, 2f), 0f)) * 0.6f * bubble.transform.lossyScale.x;
			dispersionForce.z = 0;
			
			bubble.physicsObject.velocity = dispersionForce;
			bubble._velocity = dispersionForce;
			
			var controller = transform.parent.GetComponent<CrossPromotionController>();
			
			controller.bubbleCount ++;
			controller.activeBubbleCount ++;
			controller.activeBubbles.Add(bubble);
			controller.GetNextAd(1f);
			controller.CheckPopup();
			
			bubble.ZoomBubble();
			
			bubble.GetComponent<Animator>().SetInteger("state", 1);
			
			StartCoroutine(WaitRealSeconds(.3f, "GetNext"));
			clicked = true;
		}
	}

	void OpenURL()  {
		Application.OpenURL(bubble.url);
	}

	void DestroySelf()  {
		Destroy(gameObject);
	}

	/// <summary>
	/// Counts Time.unscaledDeltaTime, so the wait finishes even while Time.timeScale is zero; the
	/// string then goes through Invoke, so it must name a method on this component.
	/// </summary>
	IEnumerator WaitRealSeconds(float seconds, string invokeOnFinish = "") {
		var elapsedTime = 0f;
		while(elapsedTime < seconds) {
			elapsedTime += Time.unscaledDeltaTime;
			yield return null;
		}
		if(invokeOnFinish != string.Empty)
			Invoke(invokeOnFinish, 0f);
	}

	public void GetNext() {
		bubble._velocity = bubble.physicsObject.velocity;
		bubble.docked = false;

		Debug.Log(bubble._velocity.magnitude);
		bubble._rotate = true;
	}

	public void OnPointerHold(Vector3 worldPoint) {
		var dispersionForce = (worldPoint - bubble.transform.position) * 2f;
		dispersionForce.z = 0;
		// Before GetNext the bubble is docked and driven through its physics velocity; afterwards
		// only _velocity is steered.
		if(bubble.docked) {
			bubble.physicsObject.velocity = dispersionForce;
		} else {
			bubble._velocity = dispersionForce;
		}
	}
}
