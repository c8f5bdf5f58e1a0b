using UnityEngine;
using UnityEngine.UI;
using QuaviRex;

/// <summary>
/// The 04_Game scene component for the shared guest account: it notes whether the signed-in user
/// is the guest (InformationController.isGuest) and at game end shuts the guest out of what needs
/// an account.
/// </summary>
public class GuestUserUIHandler : MonoBehaviour
{
    // The account SplashController also treats as the guest.
    const string GUEST_USERNAME = "guest";

    public static GuestUserUIHandler instance;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The game's login stores the name it signed in with in PlayerPrefs "Username"; a token
    /// refresh stores the account stored at the start, which is also read when none is stored.
    /// </summary>
    public void CheckGuestCredentials()
    {
        string username = PlayerPrefs.GetString("Username");
        if (string.IsNullOrEmpty(username))
            username = Globals.GetUsername();

        bool isGuest = username == GUEST_USERNAME;
        Midelio.Singleton<InformationController>.Instance.isGuest = isGuest;
        Debug.Log("Signed in as " + (isGuest ? "the guest" : "a user") + ": " + username);
    }

    /// <summary>
    /// A guest's end screen only reads the scores: EndGame then shows it and PostScore loads the
    /// scores without posting. Here the high five and reflection buttons of the scene's end screen
    /// are shut, as UIController.Awake does when the guest was known at scene start.
    /// </summary>
    public void GuestUserTakeOver()
    {
        if (!Midelio.Singleton<InformationController>.Instance.isGuest)
            return;

        UIController[] found = FindObjectsOfType<UIController>();
        if (found.Length == 0)
            return;
        UIController uiController = found[0];

        ShutButton(uiController.HighFiveButton);
        ShutButton(uiController.CommentsButton);
    }

    void ShutButton(GameObject button)
    {
        if (button == null)
            return;

        Button uiButton = button.GetComponent<Button>();
        if (uiButton != null)
            uiButton.enabled = false;

        Image image = button.GetComponent<Image>();
        if (image != null)
            image.color = new Color32(124, 124, 124, 255);
    }
}
