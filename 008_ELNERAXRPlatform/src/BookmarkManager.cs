/*
 * Fills a bookmark list with the tasks of whichever procedure is picked in the dropdown. When a
 * bookmark is clicked, it seeks the injected procedures player to that task's first step.
 */
using Cysharp.Threading.Tasks;
using ELNERA.BaseVR;
using ELNERA.Utilities;
using ELNERA.XRProjBase;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using ProcedureTask = ELNERA.XRProjBase.ProcedureTask;

namespace ELNERA.XRPlatform
{
    public class BookmarkManager : MonoBehaviour
    {
        [SerializeField]
        private BookmarkList _bookmarkList;

        [Inject]
        private IProceduresPlayer _proceduresPlayer;

        [SerializeField]
        private ProceduresDropdown _proceduresDropdown;

        private void Awake()
        {
            _bookmarkList.OnClick += OnBookmarkClick;
            _proceduresDropdown.OnClipSelected.AddListener(OnClipSelected);
        }

        private void OnClipSelected(XRProcedure xrProcedure)
        {
            // The list is cleared before the null check, so choosing no procedure leaves it empty.
            _bookmarkList.Clear();

            if (!xrProcedure)
                return;

            foreach (var task in xrProcedure.Tasks)
            {
                // Each task's Unity instance ID serves as its list key.
                _bookmarkList.AddItem(task.GetInstanceID(), task);
            }
        }

        private void OnBookmarkClick(ProcedureTask procedureTask)
        {
            // A task with no steps has nothing to seek to, so clicking it does nothing.
            if (procedureTask.Steps == null || procedureTask.Steps.Count == 0)
            {
                return;
            }
            _proceduresPlayer.SeekTo(procedureTask.Steps[0]);
        }
    }
}
