/*
 * Detail view for one result. Config records the canvas size, takes the cached sprite for the
 * image URL or DefaultSprite, and fits it to the canvas. Select confirms that sprite through
 * GraphicsBankEvents and then destroys the view.
 */
using UnityEngine;
using SybeNex.Models;

public class GraphicsBankResultDetails : MonoBehaviour 
{
	public UI2DSprite ImageCanvas;
	public Sprite DefaultSprite;

	private int ImageWidth;
	private int ImageHeight;
	private GraphicsBankData _data;
	private Sprite _sprite;


	public string ImageName
	{
		get
		{
			// Empty until Config has run.
			if(_data!=null)
			{
				return _data.name;
			}

			return string.Empty;
		}
	}

	public void Config(GraphicsBankData data)
	{
		_data = data;
		// The canvas size is captured before MakePixelPerfect resizes the canvas, so fitting uses
		// the prefab's layout size.
		ImageWidth = ImageCanvas.width;
		ImageHeight = ImageCanvas.height;
		// When the image is not cached yet the default sprite is shown and selected instead.
		if(!GraphicsBank.ImagesCache.TryGetValue(data.image, out _sprite))
			_sprite = DefaultSprite;
		UpdateImage(_sprite);

	}

	private void UpdateImage(Sprite sprite)
	{
		UI2DSprite image = ImageCanvas;
		image.keepAspectRatio = UIWidget.AspectRatioSource.Free;
		image.sprite2D = sprite;
		image.MakePixelPerfect();
		// A null sprite, such as an unassigned DefaultSprite, takes the height branch.
		if(sprite!=null && sprite.texture.width>sprite.texture.height)
		{
			image.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
			image.width = ImageWidth;
		}
		else
		{
			image.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
			image.height = ImageHeight;
		}
	}

	public void Select()
	{
		// Confirms the default sprite if the cache had no entry.
		GraphicsBankEvents.ImageConfirmed (_sprite);
		DestroyMe ();

	}

	public void DestroyMe()
	{
		Destroy (gameObject);
	}
}
