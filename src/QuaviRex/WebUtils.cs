/*
 * Downloads images and audio clips inside coroutines, stores each result in Cache under its URL,
 * and lets later code read it back synchronously. The Get methods only look in the cache, so a
 * Load method must have run as a coroutine first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuaviRex
{
	/// <summary>
	/// WebUtils
	/// </summary>
	public class WebUtils : MonoBehaviour
	{
		public delegate void AssetCallback<T>(T asset);

		#region Texture

		public static IEnumerator GetTextureFromURL (string imageURL, AssetCallback<Texture2D> callback)
		{
			WWW www = new WWW (imageURL);
			yield return www;

			// A failed download calls nothing back, so nothing is cached for it.
			if (!string.IsNullOrEmpty (www.error))
			{
				yield break;
			}

			callback (www.texture);
		}

		public static IEnumerator LoadSpriteFromURL (string imageURL, AssetCallback<Sprite> callback = null)
		{
			// Yielding the nested iterator runs it to completion inside this coroutine; the
			// texture is cached even when no sprite callback is given.
			yield return GetTextureFromURL (imageURL, (texture) => {
				Cache.Instance.SetTexture (imageURL, texture);

				if (callback != null)
				{
					// The rect spans the whole texture and the pivot 0.5,0.5 is its centre, e.g. a
					// 256x128 image gives Rect(0,0,256,128).
					Sprite sprite = Sprite.Create (texture, new Rect (0.0f, 0.0f, texture.width, texture.height), new Vector2 (0.5f, 0.5f));

					callback (sprite);
				}
			});
		}

		public static Sprite GetSpriteFromURL (string imageURL)
		{
			Texture2D texture = Cache.Instance.GetTexture (imageURL);
			Sprite sprite = null;

			if (texture != null)
			{
				sprite = Sprite.Create (texture, new Rect (0.0f, 0.0f, texture.width, texture.height), new Vector2 (0.5f, 0.5f));
			}

			return sprite;
		}

		#endregion

		#region Sound

		public static IEnumerator LoadSoundClipFromURL (string soundURL, AssetCallback<AudioClip> callback = null)
		{
			WWW www = new WWW (soundURL);
			yield return www;

			// A failed download is neither cached nor handed to the callback.
			if (!string.IsNullOrEmpty (www.error))
			{
				yield break;
			}

			// The two false arguments ask for a clip that is neither 3D nor streamed.
			AudioClip clip = www.GetAudioClip (false, false);

				Cache.Instance.SetAudioClip (soundURL, clip);

			if (callback != null)
				{
					callback (clip);
				}
			}

		public static AudioClip GetSoundClipFromURL (string soundURL)
		{
			AudioClip clip = Cache.Instance.GetAudioClip (soundURL);

			return clip;
		}

		#endregion
	}

	/// <summary>
	/// The same helpers called on the URL itself: url.LoadSpriteFromURL().
	/// </summary>
	public static class WebUtilsExtensions
	{
		/// <summary>
		/// No callback is passed, so these only fill the cache; the returned iterator does nothing
		/// until started with StartCoroutine.
		/// </summary>
		public static IEnumerator LoadSpriteFromURL (this string imageURL)
		{
			return WebUtils.LoadSpriteFromURL (imageURL);
		}

		public static Sprite GetSpriteFromURL (this string imageURL)
		{
			return WebUtils.GetSpriteFromURL (imageURL);
		}

		public static IEnumerator LoadSoundClipFromURL (this string soundURL)
		{
			return WebUtils.LoadSoundClipFromURL (soundURL);
		}
	}
}
