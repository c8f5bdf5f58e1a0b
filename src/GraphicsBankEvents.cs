/*
 * Static relay for graphics bank selection, view and confirm events. Each method raises its
 * matching Action only when a handler is attached, and otherwise does nothing.
 */
using UnityEngine;

public static class GraphicsBankEvents
{
	public static System.Action<int> OnImageSelected;
	public static void ImageSelected(int imageId)
	{
		if(OnImageSelected!=null)
		{
			OnImageSelected(imageId);
		}
	}

	public static System.Action OnViewSelectedItem;
	public static void ViewSelectedItem()
	{
		if(OnViewSelectedItem!=null)
		{
			OnViewSelectedItem();
		}
	}

	public static System.Action<Sprite> OnImageConfirmed;
	public static void ImageConfirmed(Sprite image)
	{
		if(OnImageConfirmed!=null)
		{
			OnImageConfirmed(image);
		}
	}
}
