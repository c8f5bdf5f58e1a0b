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

    private int sizeX, sizeY;
    private float proportion;

    public Color color { get; set; } = Color.white;

    public float alpha
    {
        get { return color.a; }
        set { Color c = color; c.a = value; color = c; }
    }

    // With the ratio locked, the side that is set drives the other; while free, the ratio follows the sides.
    public int width
    {
        get { return sizeX; }
        set
        {
            sizeX = value;
            if (keepAspectRatio != AspectRatioSource.Free)
                sizeY = (int)System.Math.Round(value / proportion);
            else
                UpdateAspect();
        }
    }

    public int height
    {
        get { return sizeY; }
        set
        {
            sizeY = value;
            if (keepAspectRatio != AspectRatioSource.Free)
                sizeX = (int)System.Math.Round(value * proportion);
            else
                UpdateAspect();
        }
    }

    // Sets both sides as given (pixel-perfect size) and takes their ratio.
    internal void SetNativeSize(int w, int h)
    {
        sizeX = w;
        sizeY = h;
        UpdateAspect();
    }

    private void UpdateAspect()
    {
        if (sizeX > 0 && sizeY > 0)
            proportion = (float)sizeX / sizeY;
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
    private string shown = "";

    public string text
    {
        get { return shown; }
        set { shown = value ?? ""; }
    }
}
