/*
 * Shows one selectable row in a list, bound either to a class or to a kid. LoadSelectClass sets
 * the name and hides the image. LoadSelectKid sets the full name and the avatar, which downloads
 * when the row is active, either right away or later from OnEnable. The toggle decides whether
 * IsSelectedClass and IsSelectedKid return the bound data or the null and -1 markers.
 */
using SybeNex.Models;
using System.Collections;
using UnityEngine;

public class Assign_SelectItem : MonoBehaviour
{

    public string Name;
    public GameObject NameObject;
    public UI2DSprite Image;
    public UIToggle IsSelected;


    private ClassData _classData;
    private KidData _kidData;

    public void LoadSelectClass(ClassData data)
    {
        _classData = data;
        Name = _classData.name;
        Image.enabled = false;
    }

    public void LoadSelectKid(KidData data)
    {
        Image.enabled = true;
        _kidData = data;
        Name = _kidData.firstname + " " + _kidData.lastname;
        // Kid rows only: the name label is moved to the parent's origin.
        NameObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

        // A row added under an active grid was enabled before it had data, so its image loads here.
        if (gameObject.activeInHierarchy && !string.IsNullOrEmpty(_kidData.avatar))
            StartCoroutine(LoadImage(_kidData.avatar));
    }
    /// <summary>
    /// Covers a kid row loaded while inactive, and starts a fresh download every time the row is
    /// enabled again.
    /// </summary>
    private void OnEnable()
    {
        if (_kidData != null && !string.IsNullOrEmpty(_kidData.avatar))
            StartCoroutine(LoadImage(_kidData.avatar));
    }

    public ClassData IsSelectedClass()
    {
        if (IsSelected.value)
        {
            return _classData;
        }

        return null;
    }

    /// <summary>
    /// Returns -1 when unticked. A ticked row must have been filled by LoadSelectKid first, because
    /// _kidData is read without a check.
    /// </summary>
    public int IsSelectedKid()
    {
        if (IsSelected.value)
        {
            return _kidData.id;
        }

        return -1;
    }

    /// <summary>
    /// On success the sprite covers the whole downloaded texture with a centred pivot. On failure
    /// the image is left as it was and the error is logged.
    /// </summary>
    IEnumerator LoadImage(string url)
    {
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
        WWW www = new WWW(url);

        yield return www;

        if (www.isDone && www.error == null)
        {
            Texture2D avatar = www.texture;
            Image.sprite2D = UnityEngine.Sprite.Create(avatar, new Rect(0, 0, avatar.width, avatar.height), new Vector2(0.5f, 0.5f));
        }
        else
            Debug.Log("We had a problem: " + www.text + "|" + www.error);
    }
}
