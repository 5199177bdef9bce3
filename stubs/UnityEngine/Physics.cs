// Stand-in for the game engine's ray casts (Ray, RaycastHit, Physics.RaycastAll, Camera.ScreenPointToRay):
// no physics; a ray meets the active box colliders as axis-aligned boxes (rotation left out).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Collider collider;
		public float distance;
	}

	public static class Physics
	{
		/// <summary>Every enabled box collider of a layer in the mask that the ray meets within the distance.</summary>
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
			{
				if (!box.enabled || (layerMask & (1 << box.gameObject.layer)) == 0) continue;
				Vector3 c = box.transform.TransformPoint(box.center);
				Vector3 half = Vector3.Scale(box.size, box.transform.lossyScale) * 0.5f;
				float near = 0, far = distance;
				if (Slab(ray.origin.x, ray.direction.x, c.x, half.x, ref near, ref far)
					&& Slab(ray.origin.y, ray.direction.y, c.y, half.y, ref near, ref far)
					&& Slab(ray.origin.z, ray.direction.z, c.z, half.z, ref near, ref far))
					hits.Add(new RaycastHit { collider = box, distance = near });
			}
			return hits.ToArray();
		}

		private static bool Slab(float o, float d, float c, float h, ref float near, ref float far)
		{
			h = Mathf.Abs(h);
			if (Mathf.Abs(d) < 1e-6f) return o >= c - h && o <= c + h;
			float t1 = (c - h - o) / d, t2 = (c + h - o) / d;
			near = Mathf.Max(near, Mathf.Min(t1, t2));
			far = Mathf.Min(far, Mathf.Max(t1, t2));
			return near <= far;
		}
	}

	public partial class Camera
	{
		/// <summary>An orthographic view: the screen spans 2 * orthographicSize in height around the camera.</summary>
		public Ray ScreenPointToRay(Vector3 p)
		{
			float h = orthographicSize, w = h * aspect;
			Vector3 local = new Vector3((p.x / Screen.width * 2 - 1) * w, (p.y / Screen.height * 2 - 1) * h, nearClipPlane);
			return new Ray(transform.position + transform.rotation * local, transform.forward);
		}
	}
}
