// Stand-in for NGUI's tweens (Tasharen): UITweener and TweenAlpha.
// A tween plays only after PlayForward/PlayReverse: its factor moves toward 1 or 0 by Time.deltaTime / duration
// each Update (the frame loop's clock); when it arrives the tween disables itself.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;

    private float at;
    private int heading;

    public void PlayForward()
    {
        Play(1);
    }

    public void PlayReverse()
    {
        Play(-1);
    }

    private void Play(int direction)
    {
        heading = direction;
        enabled = true;
    }

    private void Update()
    {
        if (heading == 0)
            return;
        float step = duration > 0f ? Time.deltaTime / duration : 1f;
        at = System.Math.Max(0f, System.Math.Min(1f, at + step * heading));
        OnUpdate(at);
        if ((heading > 0 && at >= 1f) || (heading < 0 && at <= 0f))
        {
            heading = 0;
            enabled = false;
        }
    }

    internal abstract void OnUpdate(float factor);
}

public class TweenAlpha : UITweener
{
    // Drives the alpha of the widget on this object, if any: a fade-in (0 -> 1), played back by PlayReverse.
    internal override void OnUpdate(float factor)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
            widget.alpha = factor;
    }
}
