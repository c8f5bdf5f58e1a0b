using UnityEngine;

public class LoadIcon : MonoBehaviour
{
	public UI2DSprite IconLoaded;
	public GameObject TextToHide;

	public bool TakeFromCamera;
	public bool TakeFromGallery;

	public GameObject WindowToClose;
	
	void OnClick()
	{
		// Subscribes once however often it is clicked and unsubscribes inside OnImage, so a pick
		// that never returns leaves the handler attached until the next click.
		UM_Camera.Instance.OnImagePicked -=  OnImage;
		UM_Camera.Instance.OnImagePicked +=  OnImage;
		
		if(TakeFromCamera)
		{
			UM_Camera.Instance.GetImageFromCamera();	
		}
		else
		{
			UM_Camera.Instance.GetImageFromGallery();
		}
	}
	
	private void OnImage(UM_ImagePickResult result)
	{
		if(result.IsSucceeded)
		{
			// Sent on the same event the graphics bank uses, so listeners treat camera and gallery
			// images like library picks.
			GraphicsBankEvents.ImageConfirmed(Sprite.Create(result.image, new Rect(0, 0, result.image.width, result.image.height), new Vector2(.5f,.5f)));
		}
		UM_Camera.Instance.OnImagePicked -=  OnImage;

		if (WindowToClose != null) 
		{
			WindowToClose.SetActive (false);
		}
		
	}
}
