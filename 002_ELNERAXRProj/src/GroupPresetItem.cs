/*
 * One row of the group preset list. It shows a preset's Id in an editable field and forwards
 * select, remove and rename to the injected IGroupPresetSelector, which owns the collection and
 * the files.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRProj
{
    public class GroupPresetItem : ListViewItem<string, GroupPresetObject>
    {
        [SerializeField] private TMP_InputField _nameText;
        [SerializeField] private Button _selectButton;
        [SerializeField] private Button _removeButton;

        [Inject] private IGroupPresetSelector _groupPresetSelector;

        public void Awake()
        {
            _selectButton.onClick.AddListener(ActionSelect);
            _removeButton.onClick.AddListener(ActionRemove);
            _nameText.onEndEdit.AddListener(ActionEdit);
        }

        private void ActionSelect()
        {
            _groupPresetSelector.Select(Data);
        }

        private void ActionRemove()
        {
            _groupPresetSelector.Remove(Data);
        }
        
        private void ActionEdit(string newName)
        {
            // The field shows whatever name the selector accepted, so a rejected rename puts the
            // previous Id back.
            _nameText.text = _groupPresetSelector.Edit(Data, newName);
        }
        
        
        private void Refresh()
        {
            name = Data.Id;
            _nameText.text = Data.Id;
        }

        /// <summary>
        /// Refresh reads the Data property rather than the argument, and names both the GameObject
        /// and the field after the Id.
        /// </summary>
        protected override void ItemSetup(GroupPresetObject data)
        {
            Refresh();
        }
    }
}
