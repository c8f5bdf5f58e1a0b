/*
 * Switches the keyboard between letter and number keys. With Toogle2Numbers true a press shows the
 * numbers and hides the letters, otherwise the reverse; Start renames the object "123" or "abc" to
 * match.
 */
using UnityEngine;
using Midelio;

public class HangKeyboardToggle : MonoBehaviour {

    public Sprite pressedSprite;
    public GameObject HangLetters;
    public GameObject HangNumbers;
    [Header("If true will toggle to")]
    public bool Toogle2Numbers = true;

    // Use this for initialization
    void Start () {
       
        if (Toogle2Numbers)
        {
            gameObject.name = "123";
        }
        else if (!Toogle2Numbers)
        {
            gameObject.name = "abc";
        }
    }

    public void HKeyPressed()
    {
        if (Toogle2Numbers)
        {
            HangNumbers.SetActive(true);
            HangLetters.SetActive(false);
        }
        else
        {
            Debug.Log("KEY: TOGGLE");
            HangLetters.SetActive(true);
            HangNumbers.SetActive(false);
        }
    }
}
