// Stand-in for NGUI's tweens (Tasharen): UITweener and TweenAlpha.
// A tween plays only after PlayForward/PlayReverse: its factor moves toward 1 or 0 by Time.deltaTime / duration
// each Update (the frame loop's clock); when it arrives the tween disables itself, as NGUI's does.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;

    private float mFactor;
    private int mDirection;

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
        mDirection = direction;
        enabled = true;
    }

    private void Update()
    {
        if (mDirection == 0)
            return;
        float step = duration > 0f ? Time.deltaTime / duration : 1f;
        mFactor = System.Math.Max(0f, System.Math.Min(1f, mFactor + step * mDirection));
        OnUpdate(mFactor);
        if ((mDirection > 0 && mFactor >= 1f) || (mDirection < 0 && mFactor <= 0f))
        {
            mDirection = 0;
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
