// Stand-in for NGUI's widgets (Tasharen): UIRect, UIWidget, UIBasicSprite, UI2DSprite, UITexture, UILabel.
// Nothing is drawn: each widget holds its size, colour, sprite, texture or text.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
}

public class UIWidget : UIRect
{
    public enum AspectRatioSource
    {
        Free = 0,
        BasedOnWidth = 1,
        BasedOnHeight = 2,
    }

    public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;

    private int mWidth = 100;
    private int mHeight = 100;
    private float mAspect = 1f;

    public Color color { get; set; } = Color.white;

    public float alpha
    {
        get { return color.a; }
        set { Color c = color; c.a = value; color = c; }
    }

    // With the ratio locked, the side that is set drives the other; while free, the ratio follows the sides.
    public int width
    {
        get { return mWidth; }
        set
        {
            mWidth = value;
            if (keepAspectRatio != AspectRatioSource.Free)
                mHeight = (int)System.Math.Round(value / mAspect);
            else
                UpdateAspect();
        }
    }

    public int height
    {
        get { return mHeight; }
        set
        {
            mHeight = value;
            if (keepAspectRatio != AspectRatioSource.Free)
                mWidth = (int)System.Math.Round(value * mAspect);
            else
                UpdateAspect();
        }
    }

    // Sets both sides as given (pixel-perfect size) and takes their ratio.
    internal void SetNativeSize(int w, int h)
    {
        mWidth = w;
        mHeight = h;
        UpdateAspect();
    }

    private void UpdateAspect()
    {
        if (mWidth > 0 && mHeight > 0)
            mAspect = (float)mWidth / mHeight;
    }
}

public abstract class UIBasicSprite : UIWidget
{
}

public class UI2DSprite : UIBasicSprite
{
    public Sprite sprite2D { get; set; }

    // Takes the size of the sprite's texture.
    public void MakePixelPerfect()
    {
        if (sprite2D != null && sprite2D.texture != null)
            SetNativeSize(sprite2D.texture.width, sprite2D.texture.height);
    }
}

public class UITexture : UIBasicSprite
{
    public Texture mainTexture { get; set; }
}

public class UILabel : UIWidget
{
    private string mText = "";

    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; }
    }
}
