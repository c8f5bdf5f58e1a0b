// Stand-ins for UnityEngine.EventSystems: UIBehaviour, EventSystem (current = the first enabled one, set in OnEnable;
// holds the selected object) and PointerEventData.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        GameObject selected;

        public static EventSystem current
        {
            get
            {
                systems.RemoveAll(s => s == null);
                return systems.Count > 0 ? systems[0] : null;
            }
            set
            {
                systems.Remove(value);
                if (value != null)
                    systems.Insert(0, value);
            }
        }

        public GameObject currentSelectedGameObject { get { return selected; } }

        public void SetSelectedGameObject(GameObject selected)
        {
            this.selected = selected;
        }

        void OnEnable()
        {
            if (!systems.Contains(this))
                systems.Add(this);
        }

        void OnDisable()
        {
            systems.Remove(this);
        }
    }

    public class PointerEventData
    {
        /// <summary>
        /// The eventSystem argument is ignored and no pointer data is held, while Unity's keeps
        /// position, button and hit information.
        /// </summary>
        public PointerEventData(EventSystem eventSystem)
        {
        }
    }
}
