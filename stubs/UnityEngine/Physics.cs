// Stand-in for the Unity engine (not Unity's code): an orthographic camera and box colliders.
// Rays run along the camera's z axis, the only way this stand-in's camera casts them.
using System;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			// Always maps as an orthographic camera looking along +z, whereas a new Unity camera
			// is perspective unless set orthographic. Here 2 × 5 units span 480 pixels, which is
			// 48 pixels a unit.
			float unit = 2f * orthographicSize / Screen.height;
			var centre = transform.position;
			return new Vector3(centre.x + (position.x - Screen.width / 2f) * unit, centre.y + (position.y - Screen.height / 2f) * unit, centre.z + position.z);
		}
		public Ray ScreenPointToRay(Vector3 position) { return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), Vector3.forward); }
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
	}

	public abstract class Collider : Behaviour
	{
		public abstract Bounds bounds { get; }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			var box = bounds;
			float front = box.center.z - box.size.z / 2f;
			bool hit = enabled && gameObject.activeInHierarchy && Math.Abs(ray.origin.x - box.center.x) <= box.size.x / 2f
				&& Math.Abs(ray.origin.y - box.center.y) <= box.size.y / 2f && box.center.z + box.size.z / 2f >= ray.origin.z
				&& front - ray.origin.z <= maxDistance;
			hitInfo = hit ? new RaycastHit { collider = this, point = new Vector3(ray.origin.x, ray.origin.y, Math.Max(front, ray.origin.z)) } : new RaycastHit();
			return hit;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public override Bounds bounds { get { return new Bounds(transform.position, Vector3.Scale(size, transform.lossyScale)); } }
	}

	public class Collider2D : Behaviour { }

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
	}

	public static class Physics2D
	{
		public static Collider2D OverlapPoint(Vector2 point) { return OverlapPointAll(point).FirstOrDefault(); }
		public static Collider2D[] OverlapPointAll(Vector2 point)
		{
			return Object.FindObjectsOfType<BoxCollider2D>().Where(box => box.enabled
				&& Math.Abs(point.x - box.transform.position.x) <= box.size.x * box.transform.lossyScale.x / 2f
				&& Math.Abs(point.y - box.transform.position.y) <= box.size.y * box.transform.lossyScale.y / 2f).ToArray<Collider2D>();
		}
	}
}
