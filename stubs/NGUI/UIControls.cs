// Stand-in for NGUI's controls (Tasharen): UIToggle, UIButtonColor, UIButton, UIInput.
// They hold their state; clicks and typing are the host's part (it calls the handlers and sets UIInput.value).
using UnityEngine;

public class UIToggle : UIWidgetContainer
{
    private bool isOn;

    public bool value
    {
        get { return isOn; }
        set { Set(value, true); }
    }

    // notify: nothing listens in the stand-in.
    public void Set(bool state, bool notify = true)
    {
        isOn = state;
    }
}

public class UIButtonColor : UIWidgetContainer
{
    public enum State
    {
        Normal = 0,
        Disabled = 3,
    }

    public Color disabledColor;

    private Color? ownColor;

    // Tints the widget on this object: disabledColor when Disabled, its own first colour otherwise.
    public virtual void SetState(State state, bool instant)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget == null)
            return;
        if (ownColor == null)
            ownColor = widget.color;
        widget.color = state == State.Disabled ? disabledColor : ownColor.Value;
    }
}

public class UIButton : UIButtonColor
{
    private bool turnedOn = true;

    // false also disables the object's collider, so the button takes no more clicks.
    public bool isEnabled
    {
        get
        {
            if (!enabled || !turnedOn)
                return false;
            Collider col = GetComponent<Collider>();
            return col == null || col.enabled;
        }
        set
        {
            turnedOn = value;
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

    private string typed = "";

    public string value { get { return typed; } set { typed = value ?? ""; } }

    public string text { get { return typed; } set { typed = value ?? ""; } }
}
