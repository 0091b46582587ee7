/*
 * Turns the first touch into press, drag and release events for cross-promotion bubbles, or into
 * background events on the CrossPromotionController on the same object. Nothing runs until Init
 * copies the camera and the 3D/2D mode from that controller and builds the blocking collider. A
 * press hit-tests for an AdBubbleEventHandler, and a drag only counts once it passes a distance in
 * inches. A release counts as a click only if the finger never dragged and is still over the
 * pressed collider.
 */
using UnityEngine;

public class AdBubbleUIController : MonoBehaviour {

	/// <summary>
	/// Measured in inches as the pixel distance from the touch start divided by DPI; e.g. 40 px at
	/// 320 dpi is 0.125, which passes.
	/// </summary>
	[SerializeField] private float moveThreshold = 0.1f;

	private Camera guiCamera;
	private bool moved = false;
	private GameObject _lastClickedGO;
	private bool _initialized = false;

	private GameObject _blockingCollider;

	private float _screenDPI;
	
	private Vector2 _startPosition;
	private Vector2 _deltaPosition;
	
	private bool _is3D = true;

	public void Init()
	{
		// Screen.dpi is 0 where the platform can't report it; clamping to at least 1 keeps the
		// division in OnPointerHold finite.
		_screenDPI = Mathf.Clamp (Screen.dpi, 1f, Mathf.Infinity);
		_is3D = GetComponent<CrossPromotionController>().Is3D;
		guiCamera = GetComponent<CrossPromotionController>().guiCamera;

		_initialized = true;

		// A 1x1 box one unit forward, on this object's layer; it sits under the finger while a
		// bubble is pressed or dragged and is hidden on release.
		_blockingCollider = new GameObject();
		_blockingCollider.transform.parent = transform;
		_blockingCollider.transform.localPosition = Vector3.zero + Vector3.forward * 1f;
		_blockingCollider.layer = this.gameObject.layer;

		if( _is3D )
		{
			var collider = _blockingCollider.AddComponent<BoxCollider>();
			collider.size = new Vector3(1f, 1f, 0.1f);
		} else {
			var collider = _blockingCollider.AddComponent<BoxCollider2D>();
			collider.size = new Vector2(1f, 1f);
		}
		
		_blockingCollider.SetActive(false);
	}

	void Update() {
		
		if( _initialized )
			ReadTouch();
	}
	
	void OnPointerDown(Vector2 position) {
		moved = false;

		if( _is3D )
		{
			var ray = guiCamera.ScreenPointToRay(position);
			RaycastHit hit;
			var newPosition = guiCamera.ScreenToWorldPoint(position);
			newPosition.z = transform.position.z;
			// Raycasts against each UnscaledPhysicsObject's collider in turn; the first hit that
			// carries an AdBubbleEventHandler takes the press and ends the search.
			var allUObjects = FindObjectsOfType<UnscaledPhysicsObject>();
			foreach(var uoj in allUObjects) {
				var uojCollider = uoj.collider;
				if(uojCollider && uojCollider.Raycast(ray, out hit, Mathf.Infinity)) {
					if(hit.collider) {
						_lastClickedGO = hit.collider.gameObject;
						var eventHandler = hit.collider.GetComponent<AdBubbleEventHandler>();
						if(eventHandler) {
							_blockingCollider.transform.position = new Vector3(hit.point.x, hit.point.y, _blockingCollider.transform.position.z);
							_blockingCollider.SetActive(true);
							eventHandler.OnPointerDown();
							return;
						}
					}
				}
			}
		}
		else
		{
			var worldPoint = guiCamera.ScreenToWorldPoint(position);
			var mousePos2D = new Vector2(worldPoint.x, worldPoint.y);
			var collider = Physics2D.OverlapPoint(mousePos2D);
			if(collider)
			{
				_lastClickedGO = collider.gameObject;
				var eventHandler = collider.GetComponent<AdBubbleEventHandler>();
				if(eventHandler) {
					eventHandler.OnPointerDown();
					return;
				}
			}
		}
		// Reached when no bubble handler took the press; _lastClickedGO may still hold a hit
		// object without a handler, which OnPointerHold then ignores.
		var controller = GetComponent<CrossPromotionController>();
		controller.OnBackgroundTouch();
		
	}
	
	void OnPointerHold(Vector2 position, Vector2 deltaPosition) {
		if(!_lastClickedGO) return;
		// Once moved is set it stays set until the next press, so bringing the finger back near
		// its start does not turn the gesture back into a tap.
		if(moved || deltaPosition.magnitude / _screenDPI >= moveThreshold) {
			moved = true;
			var eventHandler = _lastClickedGO.GetComponent<AdBubbleEventHandler>();
			if(eventHandler)
			{
				var newPos = guiCamera.ScreenToWorldPoint(new Vector3(position.x, position.y, 1));
				_blockingCollider.transform.position = new Vector3(newPos.x, newPos.y, _blockingCollider.transform.position.z);
				eventHandler.OnPointerHold(newPos);
			}
		}
	}
	
	void OnPointerUp(Vector2 position) {
		_blockingCollider.SetActive(false);
		if(_lastClickedGO)
		{
			var eventHandler = _lastClickedGO.GetComponent<AdBubbleEventHandler>();
			if(eventHandler)
			{
				if(!moved)
				{
					if( _is3D )
					{
						var ray = guiCamera.ScreenPointToRay(position);
						RaycastHit hit;
						if(_lastClickedGO.collider.Raycast(ray, out hit, Mathf.Infinity))
						{
							eventHandler.OnClick();
						}
					}
					else
					{
						var worldPoint = guiCamera.ScreenToWorldPoint(position);
						var mousePos2D = new Vector2(worldPoint.x, worldPoint.y);
						var colliders = Physics2D.OverlapPointAll(mousePos2D);
						foreach(var collider in colliders)
						{
							if(collider == _lastClickedGO.collider2D)
							{
								eventHandler.OnClick();
								break;
							}
						}
					}
				}
				// Returning here skips OnBackgroundRelease, so the background only sees releases
				// that did not start on a bubble.
				eventHandler.OnPointerUp();
				_lastClickedGO = null;
				return;
			}
		}
		moved = false;
		var controller = GetComponent<CrossPromotionController>();
		controller.OnBackgroundRelease();
	}
	
	private void ReadTouch()
	{
		// Only the first touch is read, and a Canceled phase matches no branch.
		if( Input.touches.Length > 0 )
		{
			Touch touch = Input.touches[ 0 ];
			if( touch.phase == TouchPhase.Began )
			{
				_startPosition = touch.position;
				OnPointerDown (_startPosition);
			}
			else if( touch.phase == TouchPhase.Ended )
			{
				OnPointerUp (touch.position);
			}
			else if( touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary )
			{
				Vector2 position = touch.position;
				_deltaPosition = position - _startPosition;
				OnPointerHold (position, _deltaPosition);
			}
		}
	}
}
