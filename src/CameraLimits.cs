/*
 * Holds four view-edge points and the axis rays that located them.
 */
using UnityEngine;

public class CameraLimits
{
	public Vector3 up;
	public Vector3 down;
	public Vector3 left;
	public Vector3 right;

	public Ray rayUp;
	public Ray rayDown;
	public Ray rayLeft;
	public Ray rayRight;
}
