/*
 * Panel for the current procedure task. It follows ProcedureManager's task changes to show the
 * task's depth and description, and fills the bookmark list once. It maps the reset, previous and
 * next buttons to the manager and enables them each frame from the manager's navigation state.
 */
using ELNERA.BaseUnity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.BaseVR
{
    public class TaskPanel : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _descriptionText;
        [SerializeField] private Button _resetButton;
        [SerializeField] private Button _previousButton;
        [SerializeField] private Button _nextButton;

        [SerializeField] private TaskBookmarkList _bookmarks;
        private ProcedureTask _task;

        private ProcedureManager _manager;

        /// <summary>
        /// The manager instance is cached here so OnDestroy can unsubscribe. The first SetTask call
        /// shows the current task without waiting for a change event.
        /// </summary>
        private void Awake()
        {
            _manager = ProcedureManager.Instance;
            _manager.OnChangeTask += SetTask;
            _resetButton.onClick.AddListener(ResetClick);
            _nextButton.onClick.AddListener(NextClick);
            _previousButton.onClick.AddListener(PreviousClick);

            SetTask(null, _manager.GetCurrentTask(), ChangeTaskReason.None);
            foreach (TaskBookmark b in _manager.GetBookmarks())
            {
                _bookmarks.AddItem(b.TaskId, b);
            }
        }

        private void OnDestroy()
        {
            _manager.OnChangeTask -= SetTask;
        }

        private void Update()
        {
            bool enablePrevious = _manager.ThereAreMoreTasksBack;
            // Next is enabled only when there are tasks ahead and the current task has exactly one
            // transition; with two or more it stays disabled.
            bool enableNext = _manager.ThereAreMoreTasksForward && _task.Transitions.Count == 1;
            EnableDisableButton(enablePrevious, _previousButton);
            EnableDisableButton(enableNext, _nextButton);
        }

        /// <summary>
        /// Writes interactable only when it differs from the wanted state.
        /// </summary>
        private void EnableDisableButton(bool enable, Button button)
        {
            if (!enable && button.interactable)
            {
                button.interactable = false;
                return;
            }

            if (enable && button.interactable == false)
            {
                button.interactable = true;
            }
        }


        private void ResetClick()
        {
            _manager.ResetTask(_task);
        }

        private void PreviousClick()
        {
            _manager.GoToPreviousTask();
        }

        private void NextClick()
        {
            _manager.GoToNextTask();
        }

        public void SetTask(ProcedureTask from, ProcedureTask task, ChangeTaskReason reason)
        {
            // A null task is ignored, and the previous one stays shown.
            if (task == null)
            {
                return;
            }

            _task = task;
            int depth = task.GetDepth();
            // Example: depth 2 shows as 2 - followed by the best description.
            _descriptionText.text = $"{depth} - {task.GetBestDescription()}";
        }
    }
}
