using UnityEngine;

using Debug = UnityEngine.Debug;

#pragma warning disable IDE0130

/// <summary>
/// Deterministic extension methods for <see cref="Bounds"/>.
/// </summary>
public static class BoundsExtensions
{
	/// <summary>
	/// Returns the bottom position of this <see cref="Bounds"/>.
	/// </summary>
	/// <param name="bounds">The <see cref="Bounds"/> for which the position will be retrieved.</param>
	/// <returns>Returns the bottom position of this <see cref="Bounds"/>.</returns>
	public static Vector3 Bottom(this Bounds bounds) => bounds.center + new Vector3(0, -bounds.extents.y, 0);

	/// <summary>
	/// Returns the top position of this <see cref="Bounds"/>.
	/// </summary>
	/// <param name="bounds">The <see cref="Bounds"/> for which the position will be retrieved.</param>
	/// <returns>Returns the top position of this <see cref="Bounds"/>.</returns>
	public static Vector3 Top(this Bounds bounds) => bounds.center + new Vector3(0, bounds.extents.y, 0);

	/// <summary>
	/// Returns the left position of this <see cref="Bounds"/>.
	/// </summary>
	/// <param name="bounds">The <see cref="Bounds"/> for which the position will be retrieved.</param>
	/// <returns>Returns the left position of this <see cref="Bounds"/>.</returns>
	public static Vector3 Left(this Bounds bounds) => bounds.center + new Vector3(-bounds.extents.x, 0, 0);

	/// <summary>
	/// Returns the right position of this <see cref="Bounds"/>.
	/// </summary>
	/// <param name="bounds">The <see cref="Bounds"/> for which the position will be retrieved.</param>
	/// <returns>Returns the right position of this <see cref="Bounds"/>.</returns>
	public static Vector3 Right(this Bounds bounds) => bounds.center + new Vector3(bounds.extents.x, 0, 0);

	/// <summary>
	/// Returns the front position of this <see cref="Bounds"/>.
	/// </summary>
	/// <param name="bounds">The <see cref="Bounds"/> for which the position will be retrieved.</param>
	/// <returns>Returns the front position of this <see cref="Bounds"/>.</returns>
	public static Vector3 Front(this Bounds bounds) => bounds.center + new Vector3(0, 0, bounds.extents.z);

	/// <summary>
	/// Returns the back position of this <see cref="Bounds"/>.
	/// </summary>
	/// <param name="bounds">The <see cref="Bounds"/> for which the position will be retrieved.</param>
	/// <returns>Returns the back position of this <see cref="Bounds"/>.</returns>
	public static Vector3 Back(this Bounds bounds) => bounds.center + new Vector3(0, 0, -bounds.extents.z);

	/// <summary>
	/// Transforms the boundaries into world space.<br />
	/// This doesn't modify the original boundaries, instead it creates a new boundaries in world space.
	/// </summary>
	/// <param name="bounds">The bounds that will be transformed.</param>
	/// <param name="transform">The transform holding the local space.</param>
	/// <returns>Returns the boundaries in world space.</returns>
	public static Bounds TransformBounds(this Bounds bounds, Transform transform)
	{
		// The center takes position, rotation and scale. The extents below use TransformVector,
		// which skips position, because extents are half-sizes, not points.
		Vector3 center = transform.TransformPoint(bounds.center);

		// Transform the local extents' axes
		Vector3 axialExtents = bounds.extents;
		// Each local half-axis is mapped on its own, so it picks up rotation and scale. Summing
		// absolute components gives the axis-aligned box around the rotated one.
		Vector3 right = transform.TransformVector(axialExtents.x, 0, 0);
		Vector3 up = transform.TransformVector(0, axialExtents.y, 0);
		Vector3 forward = transform.TransformVector(0, 0, axialExtents.z);

		// Sum their absolute value to get the world extents
		axialExtents.x = Mathf.Abs(right.x) + Mathf.Abs(up.x) + Mathf.Abs(forward.x);
		axialExtents.y = Mathf.Abs(right.y) + Mathf.Abs(up.y) + Mathf.Abs(forward.y);
		axialExtents.z = Mathf.Abs(right.z) + Mathf.Abs(up.z) + Mathf.Abs(forward.z);

		// Example: extents (1, 2, 0) under a 90° turn about Z give right (0, 1, 0) and up (-2, 0,
		// 0), so the world extents become (2, 1, 0). Under a 45° turn the box grows, and
		// transforming back does not restore the original size.
		return new Bounds { center = center, extents = axialExtents };
	}

	/// <summary>
	/// Transforms the boundaries into model space.<br />
	/// This doesn't modify the original boundaries, instead it creates a new boundaries in model space.
	/// </summary>
	/// <param name="bounds">The boundaries that will be transformed.</param>
	/// <param name="transform">The transform holding the model space.</param>
	/// <returns>Returns the bounds in model space.</returns>
	public static Bounds InverseTransformBounds(this Bounds bounds, Transform transform)
	{
		// This mirrors TransformBounds with the inverse transform. The same absolute-value sum
		// keeps the result axis-aligned in model space.
		Vector3 center = transform.InverseTransformPoint(bounds.center);

		// Transform the local extents' axes
		Vector3 axialExtents = bounds.extents;
		// Inverse vectors also skip the transform's position, because extents are sizes, not
		// points.
		Vector3 right = transform.InverseTransformVector(axialExtents.x, 0, 0);
		Vector3 up = transform.InverseTransformVector(0, axialExtents.y, 0);
		Vector3 forward = transform.InverseTransformVector(0, 0, axialExtents.z);

		// Sum their absolute value to get the model extents
		axialExtents.x = Mathf.Abs(right.x) + Mathf.Abs(up.x) + Mathf.Abs(forward.x);
		axialExtents.y = Mathf.Abs(right.y) + Mathf.Abs(up.y) + Mathf.Abs(forward.y);
		axialExtents.z = Mathf.Abs(right.z) + Mathf.Abs(up.z) + Mathf.Abs(forward.z);

		return new Bounds { center = center, extents = axialExtents };
	}
}
