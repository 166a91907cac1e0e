// Stand-in for UnityEngine.EventSystems' EventSystem: the current selection, and each frame its input modules' update and processing.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> msSystems = new List<EventSystem>();

        [SerializeField] GameObject m_FirstSelected;
        [SerializeField] bool m_sendNavigationEvents = true;

        GameObject mCurrentSelected;
        BaseInputModule mCurrentInputModule;

        /// <summary>The first enabled event system.</summary>
        public static EventSystem current { get { return msSystems.Count > 0 ? msSystems[0] : null; } }

        public GameObject firstSelectedGameObject { get { return m_FirstSelected; } set { m_FirstSelected = value; } }
        public bool sendNavigationEvents { get { return m_sendNavigationEvents; } set { m_sendNavigationEvents = value; } }
        public GameObject currentSelectedGameObject { get { return mCurrentSelected; } }
        public BaseInputModule currentInputModule { get { return mCurrentInputModule; } }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            // Only stores the object; Unity also sends deselect to the old selection and select to
            // the new one.
            mCurrentSelected = selected;
        }

        protected virtual void OnEnable() { msSystems.Add(this); }
        protected virtual void OnDisable() { msSystems.Remove(this); }

        /// <summary>
        /// Every enabled module gets UpdateModule; the first that is supported and wants to run becomes the
        /// current module (the old one deactivated, the new one activated) and gets Process.
        /// </summary>
        protected virtual void Update()
        {
            if (current != this)
                return;
            List<BaseInputModule> modules = new List<BaseInputModule>();
            foreach (BaseInputModule module in GetComponents<BaseInputModule>())
            {
                if (module.IsActive())
                    modules.Add(module);
            }
            foreach (BaseInputModule module in modules)
                module.UpdateModule();

            BaseInputModule chosen = null;
            foreach (BaseInputModule module in modules)
            {
                if (module != null && module.IsModuleSupported() && module.ShouldActivateModule())
                {
                    chosen = module;
                    break;
                }
            }
            // When no module wants to run, this stub drops the current one. Unity keeps it, or
            // activates the first supported module, and skips Process on a frame where the module
            // changes.
            if (chosen != mCurrentInputModule)
            {
                if (mCurrentInputModule != null)
                    mCurrentInputModule.DeactivateModule();
                mCurrentInputModule = chosen;
                if (chosen != null)
                    chosen.ActivateModule();
            }
            if (mCurrentInputModule != null)
                mCurrentInputModule.Process();
        }
    }
}
