/*
 * Represents one on-screen key. Start names its object after hKeys and shows the key in upper
 * case. Pressing it while GameController.CanPressKeys is true disables the button, swaps in the
 * pressed sprite and raises PressHangKey with hKeys. A ResetButtonValues event restores the normal
 * sprite and re-enables the button.
 */
using UnityEngine;
using Midelio;

public class HangKeyboard : MonoBehaviour {

    public Sprite PressedSprite;
    public Sprite NormalSprite;
    public UILabel HangKeyLabel;

    public string hKeys = "A";

    void OnEnable()
    {
        GameSceneEvents.OnResetButtonValues += ResetButtonValues;
    }

    void OnDisable()
    {
        GameSceneEvents.OnResetButtonValues -= ResetButtonValues;
    }

    // Use this for initialization
    void Start () {
        gameObject.name = "KEY - " + hKeys.ToString();
        HangKeyLabel = GetComponentInChildren<UILabel>();
        HangKeyLabel.text = hKeys.ToString().ToUpper();
    }

    public void HKeyPressed()
    {
        if (OldAdminPanels.GameController.CanPressKeys)
        {
            // Disabling the button makes each key usable once until the next ResetButtonValues
            // event.
            UIButton _btn = GetComponent<UIButton>();
            _btn.enabled = false;

            UI2DSprite _bg = GetComponent<UI2DSprite>();
            _bg.sprite2D = PressedSprite;
            GameSceneEvents.PressHangKey(hKeys.ToString());
        }
    }

    void ResetButtonValues()
    {
        GetComponent<UI2DSprite>().sprite2D = NormalSprite;
        GetComponent<UIButton>().enabled = true;
    }
}
