using UnityEngine;

public class UIButtonTurnOff : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Polled every frame so guest status set after the button appears still applies; this only
        // disables the button and never re-enables it.
        if (this.gameObject.activeInHierarchy && Midelio.Singleton<InformationController>.Instance.isGuest == true)
        {
            this.gameObject.GetComponent<UIButton>().isEnabled = false;
        }
    }
}
