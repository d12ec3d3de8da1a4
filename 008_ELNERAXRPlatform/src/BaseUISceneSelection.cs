/*
 * Base for UI widgets that list the presentation's scenes and mirror which one is selected. Start
 * waits for the injected presentation to be initialized. Initialize then adds one item per scene
 * in array order, shows the current selection and subscribes to later selection changes.
 * Subclasses report user picks back through ItemSelected.
 */
using ELNERA.XRProjBase;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRPlatform
{
    public abstract class BaseUISceneSelection : MonoBehaviour
    {
        [Inject]
        private PresentationScene _presentation;

        protected abstract void OnSelected(int index, XRScene scene);
        protected abstract void Internal_AddItem(int index, XRScene scene);

        protected virtual void Start()
        {
            if (_presentation.Initialized)
            {
                Initialize();
                return;
            }
            _presentation.OnInit.AddListener(Initialize);
        }

        private void Initialize()
        {
            for (int i = 0; i < _presentation.AllScenes.Length; i++)
            {
                Internal_AddItem(i, _presentation.AllScenes[i]);
            }
            OnSelected(_presentation.SelectedIndex, _presentation.SelectedScene);
            _presentation.OnChangeSelection.AddListener(OnSelected);
        }

        /// <summary>
        /// Only a true selection is forwarded. A deselected item never changes the presentation's
        /// selection.
        /// </summary>
        protected void ItemSelected(int index, bool selected)
        {
            if (selected)
            {
                _presentation.SetSelection(index);
            }
        }
    }
}
