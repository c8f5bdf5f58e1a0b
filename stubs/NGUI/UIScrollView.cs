// Stand-in for NGUI's scrolling (Tasharen): UIScrollView and SpringPanel.
// No clipping or dragging: a scroll view keeps the local position it woke with and ResetPosition returns to it;
// a SpringPanel moves its object's localPosition to target at once (Begin) or on its next Update, then disables itself.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    private Vector3 home;

    private void Awake()
    {
        home = transform.localPosition;
    }

    public void ResetPosition()
    {
        SpringPanel spring = GetComponent<SpringPanel>();
        if (spring != null)
            spring.enabled = false;
        transform.localPosition = home;
    }
}

public class SpringPanel : MonoBehaviour
{
    public Vector3 target = Vector3.zero;

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel spring = go.GetComponent<SpringPanel>();
        if (spring == null)
            spring = go.AddComponent<SpringPanel>();
        spring.target = pos;
        spring.Arrive();
        return spring;
    }

    private void Update()
    {
        Arrive();
    }

    private void Arrive()
    {
        transform.localPosition = target;
        enabled = false;
    }
}
