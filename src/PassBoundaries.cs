using UnityEngine;

public class PassBoundaries : MonoBehaviour {

	/// <summary>
	/// Unity calls this when the renderer leaves every camera's view; mirroring the parent's x
	/// moves it to the opposite side.
	/// </summary>
	private void OnBecameInvisible() {
		Debug.Log("I am now invisible");

		transform.parent.position = new Vector3(-transform.parent.position.x, transform.parent.position.y, transform.parent.position.z);
	}
}
