/*
 * Steps an NGUI grid sideways one item at a time with a spring animation. _lastPosition holds the
 * target x, and _currentChild holds the index of the leftmost shown item.
 */
using UnityEngine;

public class CenterScrollviewOnClick : MonoBehaviour 
{
	public UIGrid Elements;
	private float _lastPosition;
	private int _amountChildren;
	private int _currentChild;

	private void Start()
	{
		_lastPosition = Elements.transform.localPosition.x;
	}

	public virtual void MoveRight()
	{
		_amountChildren = Elements.GetChildList().Count;

		// Advances only while _currentChild+3 does not exceed the child count, so with 5 children
		// the index stops at 3.
		if(_currentChild+3<=_amountChildren)
		{
			_currentChild++;
			MoveTo(-1);
		}
	}

	public virtual void MoveLeft()
	{
		if(_currentChild>=1)
		{
			_currentChild--;
			MoveTo(1);
		}
	}

	private void MoveTo(int direction)
	{
		// Each step shifts the grid by 581 units; a negative direction moves it left, showing the next
		// item.
		int itemLength = 581 * direction;
		
		// The target accumulates from _lastPosition, not the grid's live position, so clicks made
		// mid-spring still land on whole steps.
		_lastPosition += itemLength;
		Vector3 customPos = new Vector3 (_lastPosition, Elements.transform.localPosition.y, Elements.transform.localPosition.z);
		
		SpringPanel.Begin(Elements.gameObject, customPos , 8f);
	}

	public void CenterOnFirst()
	{
		_currentChild = 0;
		Vector3 customPos = new Vector3 (-289, Elements.transform.localPosition.y, Elements.transform.localPosition.z);
		
		SpringPanel.Begin(Elements.gameObject, customPos , 8f);

		// Kept in step with the spring target so the next MoveTo counts from the first item.
		_lastPosition = -289;
	}
}
