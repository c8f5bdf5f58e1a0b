/*
 * While V is held, every frame saves a numbered PNG to a fixed folder; the running count is kept
 * in PlayerPrefs, so numbering continues across sessions.
 */
using UnityEngine;

// Quick and dirty solution for automating browser testing
public class TakeScreenshot : MonoBehaviour
{
    void Update()
    {
        if (Input.GetKey(KeyCode.V))
        {
            int screenshotsCounter = PlayerPrefs.GetInt("ScreenshotsCounter", 0);
            screenshotsCounter++;
            Application.CaptureScreenshot("C:\\Screenshots\\screenshot" + screenshotsCounter + ".png");
            PlayerPrefs.SetInt("ScreenshotsCounter", screenshotsCounter);
        }
    }
}
