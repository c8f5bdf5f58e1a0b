// Stand-ins for UnityEngine.UI (uGUI) components: plain state holders; Selectable finds its up/down neighbour by
// transform.position.y among active Selectables, and InputField selects itself on click.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        Color tint = Color.white;

        public virtual Color color { get { return tint; } set { tint = value; } }
    }

    public class Text : Graphic
    {
        string content = "";

        public virtual string text { get { return content; } set { content = value; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        /// <summary>
        /// Unity weighs direction and distance and follows each Selectable's navigation settings;
        /// this stub ignores navigation modes.
        /// </summary>
        public Selectable FindSelectableOnUp()
        {
            return Nearest(1f);
        }

        public Selectable FindSelectableOnDown()
        {
            return Nearest(-1f);
        }

        // The active Selectable nearest in y on the given side (x distance breaks ties).
        Selectable Nearest(float direction)
        {
            Vector3 here = transform.position;
            Selectable best = null;
            float bestDy = 0f, bestDx = 0f;
            foreach (Selectable s in FindObjectsOfType<Selectable>())
            {
                if (s == this || !s.enabled || !s.gameObject.activeInHierarchy)
                    continue;
                Vector3 there = s.transform.position;
                float dy = (there.y - here.y) * direction;
                float dx = System.Math.Abs(there.x - here.x);
                if (dy <= 0f)
                    continue;
                if (best == null || dy < bestDy || (dy == bestDy && dx < bestDx))
                {
                    best = s;
                    bestDy = dy;
                    bestDx = dx;
                }
            }
            return best;
        }
    }

    public class InputField : Selectable
    {
        string content = "";

        public string text { get { return content; } set { content = value ?? ""; } }
        public Graphic placeholder { get; set; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    /// <summary>
    /// There is no onClick event here, unlike Unity's Button.
    /// </summary>
    public class Button : Selectable
    {
    }
}
