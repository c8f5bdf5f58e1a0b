/*
 * Finds where the camera frustum's left, right, top and bottom planes lie from an origin by
 * casting axis-aligned rays at them.
 */
using UnityEngine;

public class CameraUtility
{
	public static CameraLimits GetCameraLimits(Camera cam, Vector3 origin)
	{
		Plane[] planes = GeometryUtility.CalculateFrustumPlanes(cam);

		// CalculateFrustumPlanes returns planes in the order left, right, bottom, top, near, far.
		Plane left = planes[0];
		Plane right = planes[1];
		Plane bottom = planes[2];
		Plane top = planes[3];

		Ray leftRay = new Ray(origin, Vector3.left);
		Ray rightRay = new Ray(origin, Vector3.right);
		Ray upRay = new Ray(origin, Vector3.up);
		Ray downRay = new Ray(origin, Vector3.down);

		float leftLength;
		float rightLength;
		float upLength;
		float downLength;

		// Each length is the distance along the ray to the plane, and GetPoint turns it into the
		// edge point.
		left.Raycast(leftRay, out leftLength);
		right.Raycast(rightRay, out rightLength);
		top.Raycast(upRay, out upLength);
		bottom.Raycast(downRay, out downLength);

		CameraLimits limits = new CameraLimits
		{
			left = leftRay.GetPoint(leftLength),
			right = rightRay.GetPoint(rightLength),
			up = upRay.GetPoint(upLength),
			down = downRay.GetPoint(downLength),

			rayLeft = leftRay,
			rayRight = rightRay,
			rayUp = upRay,
			rayDown = downRay
		};

		return limits;
	}
}
