/*
 * On click, instantiates the GraphicsBank prefab as a child of the object named "UI Root".
 */
using UnityEngine;

public class OpenGraphicsBank : MonoBehaviour 
{
	public GameObject GraphicsBank;

	private void OnClick()
	{
		GameObject root = GameObject.Find("UI Root");
		NGUITools.AddChild (root, GraphicsBank);
	}
}
