/*
 * Builds a localized greeting with the user's first name and loads the avatar from its URL into a
 * sprite. Loading happens when the component is enabled and again whenever the avatar URL changes.
 * Each successful load replaces Image with a sprite made from the downloaded texture.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UserProfileImage : MonoBehaviour {

    public Sprite Image;
    public String Hello;
    private string _url;
    private Sprite _loaded;

    void OnEnable()
    {
        // The localized "hi" text is used as the format string, and the first name fills its
        // placeholder.
        Hello = string.Format(Localization.Get("hi"),
            Midelio.Singleton<InformationController>.Instance.first_name);

        _url = Globals.GetAvatarUrl();
        // OnDisable removes this handler, so URL updates reload the avatar only while the
        // component is enabled.
        GameEvents.OnAvatarUrlUpdated += UpdateAvatar;
        if (!string.IsNullOrEmpty(_url))
            StartCoroutine(LoadImage(_url));
    }

    void OnDisable()
    {
        GameEvents.OnAvatarUrlUpdated -= UpdateAvatar;
    }

    private void UpdateAvatar(String url)
    {
        StartCoroutine(LoadImage(url));
    }

    IEnumerator LoadImage(string url)
    {
        // Backslashes are removed first, so a JSON-escaped "\/" becomes a plain "/".
        url = url.Replace(@"\", string.Empty);
        WWW www = new WWW(url);
        yield return www;
        // Only a finished download with no error replaces the sprite. Otherwise the current Image
        // is kept and the problem is logged.
        if (www.isDone && www.error == null)
        {
            Texture2D profile = www.texture;
            // The sprite and texture of the last load are released; an inspector sprite is kept.
            if (_loaded != null)
            {
                Destroy(_loaded.texture);
                Destroy(_loaded);
            }
            // The rect covers the whole texture, and the pivot (0.5, 0.5) centres the sprite.
            Image = _loaded = Sprite.Create(profile, new Rect(0f, 0f, profile.width, profile.height), new Vector2(0.5f, 0.5f));
        }
        else
        {
            Debug.Log (_url);
            Debug.Log("We had a problem: " + www.text + "|" + www.error);
        }
        // The request is disposed on both paths, after its texture has been used.
        www.Dispose();
    }
}
