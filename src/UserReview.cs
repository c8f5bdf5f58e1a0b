/*
 * Fills one review entry with a user name and review text, plus either a star rating or a profile
 * image downloaded from a URL; Title puts the name into a localized phrase.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UserReview : MonoBehaviour {

	public UI2DSprite ProfilePicture;
	public UITexture ProfileImage;
	public Sprite FilledStar, EmptyStar;
	public UI2DSprite[] Stars;
	
	public string Review;
	string _username;

	public string Title
	{
		// The name is the {0} placeholder, followed by a space and the localized text.
		get { return string.Format("{0} " + Localization.Get("prefab_ratepanel_otherrating"), _username); }
	}

	public void LoadUserReview(string name, int amountStars, string review)
	{
		_username = name;
		Review = review;
		SetStars(amountStars);
	}

	public void LoadUserReview(string name, string imageURL, string review)
	{
		_username = name;
		Review = review;
		Debug.Log("image url has been sent = " + imageURL);
		StartCoroutine(GetImage(imageURL));
	}

	public void SetImage()
	{
		
	}

	/// <summary>
	/// The texture is applied only when the download reports no error and gives a texture.
	/// </summary>
	IEnumerator GetImage(string url)
	{
		WWW www = new WWW(url);
		yield return www;
		Texture imageTexture = www.texture;
		if(www.error == null && imageTexture != null)
		{
			ProfileImage.mainTexture = imageTexture;
		}
		else
		{
			Debug.Log(" no image downloaded!!");
		}

	}


	IEnumerator GetImage()
	{
	    yield return true;
	}

	/// <summary>
	/// Always sets five stars, so Stars needs at least five entries; an amount of 3 fills stars 0
	/// to 2 and empties 3 and 4, and anything 0 or below leaves all five empty.
	/// </summary>
	private void SetStars(int amount)
	{
		for(int i = 0 ; i < 5; i ++)
		{
			if(i < amount)
			{
				Stars[i].sprite2D = FilledStar;
			}
			else
			{
				Stars[i].sprite2D = EmptyStar;
			}
		}
	}

}
