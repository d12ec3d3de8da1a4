// Stand-in for UnityEngine.EventSystems.EventSystem: holds the selected object; there is no pointer or input module.
namespace UnityEngine.EventSystems
{
    public partial class EventSystem : UIBehaviour
    {
        private static EventSystem _current;
        private GameObject _selected;

        public static EventSystem current
        {
            get => _current != null ? _current : null;
            set => _current = value;
        }

        public GameObject currentSelectedGameObject => _selected != null ? _selected : null;
        public bool alreadySelecting { get; private set; }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (_current == null) _current = this;
        }

        protected override void OnDisable()
        {
            if (_current == this) _current = null;
            base.OnDisable();
        }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting || selected == _selected) return;
            alreadySelecting = true;
            var old = _selected;
            _selected = selected;
            if (old != null) ExecuteEvents.Execute(old, pointer, ExecuteEvents.deselectHandler);
            if (selected != null) ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
            alreadySelecting = false;
        }

        /// <summary>No pointer exists, so it is over nothing.</summary>
        public bool IsPointerOverGameObject() { return false; }
        public bool IsPointerOverGameObject(int pointerId) { return false; }
    }
}
