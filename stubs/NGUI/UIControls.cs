// Stand-in for NGUI's controls (Tasharen): UIToggle, UIButtonColor, UIButton, UIInput.
// They hold their state; clicks and typing are the host's part (it calls the handlers and sets UIInput.value).
using UnityEngine;

public class UIToggle : UIWidgetContainer
{
    private bool mIsActive;

    public bool value
    {
        get { return mIsActive; }
        set { Set(value, true); }
    }

    // notify: NGUI would call the inspector's onChange listeners; the stand-in has none.
    public void Set(bool state, bool notify = true)
    {
        mIsActive = state;
    }
}

public class UIButtonColor : UIWidgetContainer
{
    public enum State
    {
        Normal = 0,
        Disabled = 3,
    }

    public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);

    private Color mDefaultColor;
    private bool mHasDefault;

    // Tints the widget on this object: disabledColor when Disabled, its own first colour otherwise.
    public virtual void SetState(State state, bool instant)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget == null)
            return;
        if (!mHasDefault)
        {
            mDefaultColor = widget.color;
            mHasDefault = true;
        }
        widget.color = state == State.Disabled ? disabledColor : mDefaultColor;
    }
}

public class UIButton : UIButtonColor
{
    private bool mEnabled = true;

    // false also disables the object's collider, so the button takes no more clicks.
    public bool isEnabled
    {
        get
        {
            if (!enabled || !mEnabled)
                return false;
            Collider col = GetComponent<Collider>();
            return col == null || col.enabled;
        }
        set
        {
            mEnabled = value;
            Collider col = GetComponent<Collider>();
            if (col != null)
                col.enabled = value;
            SetState(value ? State.Normal : State.Disabled, false);
        }
    }
}

public class UIInput : MonoBehaviour
{
    public enum Validation
    {
        None = 0,
    }

    public Validation validation = Validation.None;

    private string mValue = "";

    public string value { get { return mValue; } set { mValue = value ?? ""; } }

    public string text { get { return mValue; } set { mValue = value ?? ""; } }
}
