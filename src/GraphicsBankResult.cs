/*
 * A single result tile. Config stores the data and shows the image from GraphicsBank.ImagesCache,
 * or downloads it. A click broadcasts the tile's id so every tile sets or clears its border. A
 * view request opens the detail prefab only from the tile marked selected.
 */
using UnityEngine;
using System.Collections;
using SybeNex.Models;


[RequireComponent(typeof(UI2DSprite))]
public class GraphicsBankResult : MonoBehaviour 
{
	/// <summary>
	/// Target size: the width applies to landscape images and the height to portrait or square
	/// ones.
	/// </summary>
	public int ImageWidth = 334;
	public int ImageHeight = 334;
	public GameObject Border;
	public GameObject DetailsPrefab;

	private GraphicsBankData _data;
	private int _id;
	private bool _isSelected;

	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	private void OnClick()
	{
		// The broadcast also reaches this tile, which then marks itself selected.
		GraphicsBankEvents.ImageSelected(_id);
	}

	private void OnEnable()
	{
		GraphicsBankEvents.OnImageSelected += ImageSelected;
		GraphicsBankEvents.OnViewSelectedItem += ViewItem;
	}

	private void OnDisable()
	{
		GraphicsBankEvents.OnImageSelected -= ImageSelected;
		GraphicsBankEvents.OnViewSelectedItem -= ViewItem;
	}

	private void ViewItem()
	{
		if(_isSelected)
		{
			// The details prefab is parented to the UI root rather than the tile, so it survives
			// when ShowPage destroys the page's tiles.
			GameObject item = NGUITools.AddChild(NGUITools.GetRoot(gameObject), DetailsPrefab);
			item.GetComponent<GraphicsBankResultDetails>().Config(_data);
		}
	}

	private void ImageSelected(int id)
	{
		// Tiles sharing the same id would all select together.
		if(id == _id)
		{
			Border.SetActive(true);
			_isSelected = true;
		}
		else
		{
			Border.SetActive(false);
			_isSelected = false;
		}
	}

	public void Config(GraphicsBankData data)
	{
		_data = data;
		_id = data.id;
		Sprite cachedSprite;
		// The cache is keyed by the raw URL from the data.
		if(GraphicsBank.ImagesCache.TryGetValue(data.image, out cachedSprite))
		{
			UpdateImage(cachedSprite);
		}
		else
		{
			StartCoroutine(LoadImage(data.image, ImageWidth, ImageHeight));
		}

	}

	private void UpdateImage(Sprite sprite)
	{
		System.GC.Collect ();
		Resources.UnloadUnusedAssets ();
		UI2DSprite image = GetComponent<UI2DSprite>();
		// The aspect is freed before MakePixelPerfect so the native size can be set. It is then
		// locked and one side is set: an 800x600 texture takes BasedOnWidth with width 334 and a
		// height of about 250.
		image.keepAspectRatio = UIWidget.AspectRatioSource.Free;
		image.sprite2D = sprite;
		image.MakePixelPerfect();
		// Square textures fall into the height branch.
		if(sprite.texture.width>sprite.texture.height)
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

	private IEnumerator LoadImage(string url, int w, int h)
	{
		System.GC.Collect ();
		Resources.UnloadUnusedAssets ();
		// Backslashes are taken out of the requested address; the cache keeps the given URL as key.
		string address = url.Replace("\\",string.Empty);
		WWW www = new WWW(address);
		yield return www;
		
		// On failure the URL and the error are logged, and the tile keeps its current sprite.
		if (www.isDone && www.error == null)
		{
			Texture2D tex = www.texture;
			Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(.5f,.5f));
			// Set by key, so a second tile with the same image replaces the entry instead of throwing.
			GraphicsBank.ImagesCache[url] = sprite;
			UpdateImage(sprite);
		}
		else
		{
			Debug.Log(url);
			Debug.Log("We had a problem: "+www.text+"|"+www.error);	
		}
	}
}
