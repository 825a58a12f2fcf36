// Stand-in for the Unity engine: 2D colliders, rigidbodies and queries over axis-aligned boxes; no solver.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Base of the 2D colliders.
	/// </summary>
	public class Collider2D : Behaviour
	{
		[SerializeField] private bool m_IsTrigger;

		public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
	}

	/// <summary>
	/// An axis-aligned box: position plus offset, size times the absolute scale.
	/// </summary>
	public class BoxCollider2D : Collider2D
	{
		[SerializeField] private Vector2 m_Size = Vector2.one;
		[SerializeField] private Vector2 m_Offset;

		public Vector2 size { get => m_Size; set => m_Size = value; }
		public Vector2 offset { get => m_Offset; set => m_Offset = value; }

		internal (Vector2 min, Vector2 max) Bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				Vector2 centre = (Vector2)transform.position + new Vector2(m_Offset.x * s.x, m_Offset.y * s.y);
				Vector2 half = new Vector2(Mathf.Abs(m_Size.x * s.x), Mathf.Abs(m_Size.y * s.y)) / 2;
				return (centre - half, centre + half);
			}
		}
	}

	public enum ForceMode2D { Force, Impulse }

	/// <summary>
	/// Moves its object by its velocity each frame; no gravity and no collision response.
	/// </summary>
	public class Rigidbody2D : Component
	{
		[SerializeField] private float m_Mass = 1;

		public Vector2 velocity { get; set; }

		/// <summary>
		/// A force acts for one physics step of Time.fixedDeltaTime; an impulse at once.
		/// </summary>
		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
			velocity += force / m_Mass * (mode == ForceMode2D.Force ? Time.fixedDeltaTime : 1);
	}

	/// <summary>
	/// The result of a cast; true when something was hit.
	/// </summary>
	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public float distance { get; internal set; }
		public Vector2 point { get; internal set; }
		public Transform transform => collider ? collider.transform : null;

		public static implicit operator bool(RaycastHit2D hit) => hit.collider;
	}

	/// <summary>
	/// Queries over the active, enabled box colliders whose layer is in the mask; a ray that starts
	/// inside a box hits it at distance 0.
	/// </summary>
	public static class Physics2D
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		private static IEnumerable<BoxCollider2D> Boxes(int mask) =>
			Engine.Live<BoxCollider2D>().Where(b => b.enabled && (mask & (1 << b.gameObject.layer)) != 0);

		internal static bool Overlaps((Vector2 min, Vector2 max) a, (Vector2 min, Vector2 max) b) =>
			a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y;

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
			BoxCast(origin, Vector2.zero, 0, direction, distance, layerMask);

		/// <summary>
		/// Sweeps a box of the given size (the angle is not used) and returns the nearest hit.
		/// </summary>
		public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			Vector2 dir = direction.normalized;
			var best = new RaycastHit2D();
			foreach (var box in Boxes(layerMask))
			{
				var (min, max) = box.Bounds;
				float t = Enter(origin, dir, min - size / 2, max + size / 2);
				if (t < 0 || t > distance || (best && t >= best.distance)) continue;
				best = new RaycastHit2D { collider = box, distance = t, point = origin + dir * t };
			}
			return best;
		}

		private static float Enter(Vector2 o, Vector2 d, Vector2 min, Vector2 max)
		{
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			for (int axis = 0; axis < 2; axis++)
			{
				float p = axis == 0 ? o.x : o.y, v = axis == 0 ? d.x : d.y;
				float lo = axis == 0 ? min.x : min.y, hi = axis == 0 ? max.x : max.y;
				if (Mathf.Abs(v) < 1e-9f)
				{
					if (p < lo || p > hi) return -1;
					continue;
				}
				float t1 = (lo - p) / v, t2 = (hi - p) / v;
				near = Mathf.Max(near, Mathf.Min(t1, t2));
				far = Mathf.Min(far, Mathf.Max(t1, t2));
			}
			return far < Mathf.Max(near, 0) ? -1 : Mathf.Max(near, 0);
		}

		public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers) =>
			Boxes(layerMask).FirstOrDefault(b => Overlaps(b.Bounds, (point - size / 2, point + size / 2)));

		public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers) =>
			Boxes(layerMask).FirstOrDefault(b => Overlaps(b.Bounds, (new Vector2(Mathf.Min(pointA.x, pointB.x), Mathf.Min(pointA.y, pointB.y)),
				new Vector2(Mathf.Max(pointA.x, pointB.x), Mathf.Max(pointA.y, pointB.y)))));

		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) =>
			Boxes(layerMask).FirstOrDefault(b =>
			{
				var (min, max) = b.Bounds;
				Vector2 nearest = new Vector2(Mathf.Clamp(point.x, min.x, max.x), Mathf.Clamp(point.y, min.y, max.y));
				return (nearest - point).sqrMagnitude <= radius * radius;
			});
	}
}
