/*
 * Fades this object's SpriteRenderer alpha over unscaled time. FadeIn and FadeOut stop any running
 * fade first, so the newest call wins. Both set isActive at once rather than when the fade ends.
 */
using UnityEngine;
using System.Collections;

public class BackgroundController : MonoBehaviour {

	public bool isActive = false;
	private Coroutine fadeInCoroutine;
	private Coroutine fadeOutCoroutine;

	public void FadeOut(float fadeTime) {
		StopAllCoroutines();
		fadeOutCoroutine = StartCoroutine(FadeOutRoutine(fadeTime));
		
		isActive = false;
	}

	IEnumerator FadeOutRoutine(float fadeTime) {
		float elapsed = 0f;
		float perc = 0f;

		var sprite = GetComponent<SpriteRenderer>();
		float startAlpha = sprite.color.a;

		while(perc < 1f) {
			var previousColor = sprite.color;
			previousColor.a = Mathf.Lerp(startAlpha, 0f, perc);
			sprite.color = previousColor;

			elapsed += Time.unscaledDeltaTime;
			// Alpha for the current perc is applied before perc advances, and the assignment after
			// the loop lands exactly on the target; e.g. fadeTime 0.5 with 0.1 s frames steps perc
			// through 0.2, 0.4 and so on up to 1.
			perc = Mathf.Clamp01(elapsed/fadeTime);

			yield return null;
		}
		var newColor = sprite.color;
		newColor.a = Mathf.Lerp(newColor.a, 0f, perc);
		sprite.color = newColor;
	}

	public void FadeIn(float fadeTime, float alpha) {
		StopAllCoroutines();
		fadeInCoroutine = StartCoroutine(FadeInRoutine(fadeTime, alpha));

		isActive = true;
	}

	IEnumerator FadeInRoutine(float fadeTime, float alpha) {
		float elapsed = 0f;
		float perc = 0f;
		
		var sprite = GetComponent<SpriteRenderer>();
		float startAlpha = sprite.color.a;
		// Only FadeIn touches the collider; FadeOut leaves it enabled.
		collider.enabled = true;
		
		while(perc < 1f) {
			var previousColor = sprite.color;
			previousColor.a = Mathf.Lerp(startAlpha, alpha, perc);
			sprite.color = previousColor;
			
			elapsed += Time.unscaledDeltaTime;
			perc = Mathf.Clamp01(elapsed/fadeTime);
			
			yield return null;
		}
		var newColor = sprite.color;
		newColor.a = Mathf.Lerp(newColor.a, alpha, perc);
		sprite.color = newColor;
	}
}
