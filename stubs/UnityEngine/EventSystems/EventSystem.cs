// Stands in for UnityEngine.EventSystems.EventSystem and its input modules: the current selection and "pointer over UI".
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        // True while EngineLoop.Click/Drag delivers a pointer event, i.e. while the pointer is over UI.
        internal static bool s_pointerOverUI;

        GameObject m_selected;

        static EventSystem() { EngineLoop.OnReset += () => { current = null; s_pointerOverUI = false; }; }

        public GameObject currentSelectedGameObject { get { return m_selected; } }

        public BaseInputModule currentInputModule
        {
            get
            {
                foreach (BaseInputModule m in GetComponents<BaseInputModule>())
                    if (m.enabled) return m;
                return null;
            }
        }

        public void SetSelectedGameObject(GameObject selected) { m_selected = selected; }

        public bool IsPointerOverGameObject() { return s_pointerOverUI; }
        public bool IsPointerOverGameObject(int pointerId) { return s_pointerOverUI; }

        protected virtual void OnEnable()
        {
            if (current == null) current = this;
        }

        protected virtual void OnDisable()
        {
            if (current == this) current = null;
        }
    }

    public abstract class BaseInputModule : MonoBehaviour { }

    public class StandaloneInputModule : BaseInputModule
    {
        public bool forceModuleActive;
    }
}
