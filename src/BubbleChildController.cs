/*
 * While Rotate(true) is in effect, orbits this object around its parent's position about the Z
 * axis at _rotationSpeed degrees per unscaled second, and the gizmo outlines its collider bounds.
 */
using UnityEngine;

public class BubbleChildController : MonoBehaviour 
{
	private bool _rotate = false;
	[SerializeField] private float _rotationSpeed = 30f;

	void Start () 
	{
	}
	
	void Update () 
	{
		if (_rotate)
		{
			transform.RotateAround(transform.parent.position, Vector3.forward, _rotationSpeed * Time.unscaledDeltaTime);
		}
	}
	
	public void Rotate(bool value)
	{
		_rotate = value;
	}

	void OnDrawGizmos()
	{
		Gizmos.DrawWireCube(collider.bounds.center, collider.bounds.size);
	}
}
