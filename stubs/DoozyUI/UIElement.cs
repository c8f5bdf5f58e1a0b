// Stand-in for DoozyUI's UIElement (Doozy Entertainment): no animation, Show/Hide set the object active/inactive.
using UnityEngine;

namespace DoozyUI
{
    public class UIElement : MonoBehaviour
    {
        public void Show(bool instantAction)
        {
            gameObject.SetActive(true);
        }

        public void Hide(bool instantAction)
        {
            gameObject.SetActive(false);
        }
    }
}
