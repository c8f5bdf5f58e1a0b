/*
 * Applies the phone or tablet scale to its object each time it is enabled, based on the screen's
 * width-to-height ratio.
 */
using UnityEngine;

public class AdjustByAspect : MonoBehaviour
{
	public Vector3 SizePhone;
	public Vector3 SizeTablet;

	void OnEnable()
	{
		float currentAspect = (float)Screen.width/(float)Screen.height;

		// Only ratios above 1.7 count as phone: 1920x1080 gives 1.78 and picks phone, while
		// 2048x1536 gives 1.33 and picks tablet.
		if(currentAspect > 1.7f)
		{
			SetForPhone();
		}
		else
		{
			SetForTablet();
		}
	}

	public void SetForTablet()
	{
		transform.localScale = SizeTablet;
	}

	public void SetForPhone()
	{
		transform.localScale = SizePhone;
	}

}
