/*
 * Acts as a list entry for one student. LoadSelectKid stores the data, builds the display name
 * from first and last name, and downloads the avatar when a URL is present. Clicking adds the
 * add-kid panel under "UI Root" and loads the same data into it for editing.
 */
using UnityEngine;
using System.Collections;
using SybeNex.Models;

public class EditKid : MonoBehaviour {

    public string Name;

    public UI2DSprite Image;

    private KidData _kidData;

    public GameObject AddKid_Prefab;

    /// <summary>
    /// Set editkid fields
    /// </summary>
    /// <param name="data"></param>
    public void LoadSelectKid(KidData data)
    {
        _kidData = data;
        Name = _kidData.firstname + " " + _kidData.lastname;
        if (!string.IsNullOrEmpty(data.avatar))
        {
            StartCoroutine(LoadImage(data.avatar));
        }
    }

    void OnClick()
    {
        var _uiRoot = GameObject.Find("UI Root");
        var _editKidObj = NGUITools.AddChild(_uiRoot, AddKid_Prefab);
        _editKidObj.GetComponent<AddKid>().LoadKidData(_kidData);
    }

    /// <summary>
    /// Builds a sprite over the whole downloaded texture with a centred pivot; on an error it only
    /// logs, leaving the earlier sprite in place.
    /// </summary>
    IEnumerator LoadImage(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        //Load image for the level from url
        if (www.isDone && www.error == null)
        {
            Texture2D _texture = www.texture;

            Image.sprite2D = Sprite.Create(_texture, new Rect(0, 0, _texture.width, _texture.height), new Vector2(.5f, .5f));
        }
        else
        {
            Debug.Log("We had a problem: " + www.text + "|" + www.error);
        }
    }

}
