using UnityEngine;

public class BubbleController : MonoBehaviour {

	// Docked until GetNext launches it; popped once clicked.
	public bool docked = true;
	public bool popped = false;
	public string url;
	public Vector3 _velocity;
	public bool _rotate = false;

	[SerializeField] private float zoomFactor = 1.5f;

	public UnscaledPhysicsObject physicsObject {
		get { return GetComponent<UnscaledPhysicsObject>(); }
	}

	void Update () {
		// A docked bubble is moved through physicsObject directly by its event handler.
		if(popped)
			physicsObject.velocity = Vector3.zero;
		else if(!docked)
			physicsObject.velocity = _velocity;

		GetComponentInChildren<BubbleChildController>().Rotate(_rotate);
	}

	public void ZoomBubble() {
		transform.localScale = transform.localScale * zoomFactor;
	}
}
