/*
 * Declares an empty component with no fields or behaviour of its own.
 */
using UnityEngine;


namespace QuaviRex
{
    public class URLReceiver : MonoBehaviour
    {
    }

}
