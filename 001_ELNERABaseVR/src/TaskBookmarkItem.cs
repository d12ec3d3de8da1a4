/*
 * Shows one task bookmark as a clickable row with an icon and the task's description, and moves
 * the procedure to that task when clicked. TaskBookmarkList is a list view of these rows keyed by
 * string.
 */
using ELNERA.BaseUnity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.BaseVR
{
    public class TaskBookmarkItem : ListViewItem<string, TaskBookmark>
    {
        [SerializeField] private Button _button;
        [SerializeField] private Image _iconImage;
        [SerializeField] private TextMeshProUGUI _descriptionText;

        private void Awake()
        {
            // Awake runs once per object, so a row reused for new data keeps a single click
            // handler.
            _button.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            ProcedureManager.Instance.GoToTask(Data.TaskId);
        }

        protected override void ItemSetup(TaskBookmark data)
        {
            _iconImage.sprite = data.Icon;
            _descriptionText.text = data.Task.Description;
        }
    }

    public class TaskBookmarkList : UIListView<string, TaskBookmark, TaskBookmarkItem>
    {
    }
}
