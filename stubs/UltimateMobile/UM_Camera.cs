// Stand-in for Ultimate Mobile's UM_Camera and UM_ImagePickResult (Stan's Assets): there is no camera or gallery,
// so picking raises OnImagePicked at once with a succeeded result holding a blank 256x256 placeholder image.
using System;
using UnityEngine;

public class UM_Camera
{
    private static UM_Camera sInstance;

    private UM_Camera()
    {
    }

    public static UM_Camera Instance
    {
        get
        {
            if (sInstance == null)
                sInstance = new UM_Camera();
            return sInstance;
        }
    }

    public event Action<UM_ImagePickResult> OnImagePicked;

    public void GetImageFromCamera()
    {
        Pick();
    }

    public void GetImageFromGallery()
    {
        Pick();
    }

    private void Pick()
    {
        Action<UM_ImagePickResult> handler = OnImagePicked;
        if (handler != null)
            handler(new UM_ImagePickResult(true, new Texture2D(256, 256)));
    }
}

public class UM_ImagePickResult
{
    private readonly bool mSucceeded;
    private readonly Texture2D mImage;

    internal UM_ImagePickResult(bool succeeded, Texture2D image)
    {
        mSucceeded = succeeded;
        mImage = image;
    }

    public bool IsSucceeded
    {
        get { return mSucceeded; }
    }

    public Texture2D image
    {
        get { return mImage; }
    }
}
