/*
 * Sets a UI2DSprite's color, using this object's sprite when none is assigned. The color can be a
 * given color, one of the first four colorToUse entries, or the color captured at Start.
 */
using UnityEngine;

public class NGUI_ColorChanger : MonoBehaviour {

	[SerializeField] private UI2DSprite targetUISprite;
	
	private Color startColor;
	
	[SerializeField] private Color[] colorToUse;
	
	// Use this for initialization
	void Setup () 
	{
		if (targetUISprite == null) 
		{
			targetUISprite = this.GetComponent<UI2DSprite> ();
		}
		
		// StartColor restores this captured value.
		startColor = targetUISprite.color;
	}
	
	void Start()
	{
		Setup ();
	}
	
	public void SetColor(Color color)
	{
		targetUISprite.color = color;
	}
	
	public void SetColor01()
	{
		// SetColor01 to SetColor04 need at least that many colorToUse entries; a shorter array
		// throws an index error.
		targetUISprite.color = colorToUse [0];
	}
	
	public void SetColor02()
	{
		targetUISprite.color = colorToUse [1];
	}
	
	public void SetColor03()
	{
		targetUISprite.color = colorToUse [2];
	}
	
	public void SetColor04()
	{
		targetUISprite.color = colorToUse [3];
	}
	
	public void StartColor()
	{
		targetUISprite.color = startColor;
	}
	
}
