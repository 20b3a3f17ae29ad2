// Stand-in for UnityEngine.EventSystems' EventSystem, which keeps the selected UI object (the engine is not available here).
// Nothing is laid out, so a mouse click (Mouse0 pressed and released) goes to the selected object, as if the pointer were over it.
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        private GameObject selected;
        private bool pointerDown;

        public static EventSystem current
        {
            get { return FindObjectOfType<EventSystem>(); }
        }

        public GameObject currentSelectedGameObject
        {
            get { return selected; }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            this.selected = selected;
        }

        void Update()
        {
            if (pointerDown && !Input.GetMouseButton(0) && selected != null && selected.GetComponent<Button>() != null)
            {
                selected.GetComponent<Button>().onClick.Invoke();
            }
            pointerDown = Input.GetMouseButton(0);
        }
    }
}
