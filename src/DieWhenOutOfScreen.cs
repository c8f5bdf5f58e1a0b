/*
 * Logs a message when this renderer is no longer visible to any camera.
 */
using UnityEngine;

public class DieWhenOutOfScreen : MonoBehaviour
{
    private void OnBecameInvisible()
    {
        Debug.Log("OUT OF BOUNDS!");
    }
}
