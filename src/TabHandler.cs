using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Lets Tab move focus through the form, wrapping from the last field to the first.
/// </summary>
public class TabHandler : MonoBehaviour {

    EventSystem system;

    void Start()
    {
        system = EventSystem.current;
    }

    /// <summary>
    /// Moves the selection to the next selectable UI element.
    /// </summary>
    public void Pass()
    {
        // Get currently selected game gameObject
        // For example an UI.InputField
        var currentSelectedGameObject = system.currentSelectedGameObject;
        // With nothing selected, or a selection that is not a Selectable, Tab does nothing.
        if (currentSelectedGameObject == null)
            return;
 
        // Get a selectable belonging to currently selected game object
        // For example an UI.Selectable
        var selectable = currentSelectedGameObject.GetComponent<Selectable>();
        if (selectable == null)
            return;

        // If found let's try to get a next one in 'down' direction
        var next = selectable.FindSelectableOnDown();
 
        // In case we did not find any selectable in 'down' direction
        // This should make the selection "jump" to the first game object
        if (next == null)
        {
            // Jump to the top-most if there are no more designated next
            next = selectable;
            // Walks upward until nothing lies above, reaching the top-most element.
            Selectable next2;
            while( (next2 = next.FindSelectableOnUp()) != null)
            {
                next = next2;
            }
        }

        InputField nextInput = next.GetComponent<InputField>();
        if (nextInput != null)
        {
            nextInput.OnPointerClick(new PointerEventData(system)); //if it's an input field, also set the text caret
            // Hides the placeholder so it does not overlap the caret; the field shows it again
            // whenever its text is empty.
            if (nextInput.placeholder != null)
                nextInput.placeholder.enabled = false;
        }

        system.SetSelectedGameObject(next.gameObject);
    }
 
    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            Pass();
        }
    }
}
