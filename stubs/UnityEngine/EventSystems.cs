// Stand-in for UnityEngine.EventSystems' EventSystem, which keeps the selected UI object (the engine is not available here).
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        private GameObject selected;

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
    }
}
