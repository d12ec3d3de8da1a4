// Stand-in for UnityEngine.EventSystems.EventSystem: holds the selected object and tells it when it is
// selected or deselected; there is no pointer or input module.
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
        private bool _selecting;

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
            // A nested call during selection is dropped silently here, while Unity logs an error
            // before ignoring it.
            if (_selecting || selected == _selected) return;
            _selecting = true;
            var old = _selected;
            _selected = selected;
            if (old != null) ExecuteEvents.Execute(old, pointer, ExecuteEvents.deselectHandler);
            if (selected != null) ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
            _selecting = false;
        }
    }
}
