/*
 * Loads a presentation by running an ordered list of tasks from the tasks service behind a loading
 * screen, and unloads it by undoing those tasks in reverse. Internal_LoadProject sets the active
 * project and session data, Internal_LoadScene runs the tasks through ExecuteAllTasks, and the
 * scene is taken from the single LoadProjectTask among them. Each task may be retried with a pause
 * between attempts; once one fails for good, the tasks before it are undone and the error travels
 * up to reset the loader. _connectionTasks is the shared list that loading fills and that
 * unloading, failure handling and Dispose empty.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

using Cysharp.Threading.Tasks;

using Zenject;

using Photon.Pun;

using Sirenix.Utilities;

using ELNERA.XRProjBase;
using ELNERA.BaseUnity;

using ELNERA.Localization;

namespace ELNERA.XRPlatform
{
    public class PresentationLoader : MonoBehaviour, IXRProjectManager
    {
        public UnityEvent<IXRProject, object> OnBeginLoad { get; } = new GenericEvent<IXRProject, object>();
        public UnityEvent<XRScene, object> OnFinishLoad { get; } = new GenericEvent<XRScene, object>();
        public UnityEvent<PresentationTaskId> OnChangeStatus { get; } = new GenericEvent<PresentationTaskId>();
        public UnityEvent<PresentationTaskException> OnTaskError { get; } = new GenericEvent<PresentationTaskException>();

        /// <summary>
        /// The current <see cref="XRScene"/> being displayed.
        /// </summary>
        public XRScene ActiveScene { get; private set; } = default;

        public string ProjectName
        {
            get => ActiveProject.Name;
            set => throw new System.NotImplementedException("Project Rename during a presentation was not expected");
        }
        /// <summary>
        /// The currently loaded <see cref="IXRProject"/>.
        /// </summary>
        public IXRProject ActiveProject { get; private set; } = default;

        /// <summary>
        /// Additional data passed to the <see cref="PresentationLoader"/> when a new <see cref="IXRProject"/> is loaded.
        /// </summary>
        public object SessionData { get; private set; } = default;

        [Inject]
        private IPresentationTasksService _tasksService = default;
        [Inject]
        private LoadingScreen _loadingScreen = default;

        private List<IPresentationTask> _connectionTasks = default;

        /// <summary>
        /// Loads offline with no session data; the returned task completes whether loading
        /// succeeded or was reset after a failure, because Internal_LoadProject catches load errors
        /// itself.
        /// </summary>
        public UniTask LoadProjectAsync(IXRProject project)
        {
            return Internal_LoadProject(project, JoinPresentationOptions.Offline, null);
        }

        /// <summary>
        /// Callers learn the outcome only through OnFinishLoad, OnTaskError or the log.
        /// </summary>
        public async void LoadProject(IXRProject project, 
                                      JoinPresentationOptions options, object extraData = null)
        {
            await Internal_LoadProject(project, options, extraData);
        }

        void IXRProjectManager.UnloadProject()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Task failures are reported through OnTaskError and other load failures are logged; in
        /// both cases the loader state is then reset, so ActiveProject becomes null again. A
        /// failing OnFinishLoad listener leaves the loaded presentation as it is.
        /// </summary>
        private async UniTask Internal_LoadProject(IXRProject project, 
                                                   JoinPresentationOptions options, object extraData = null)
        {
            try
            {
                // Set before loading starts so ProjectName and OnBeginLoad listeners can already
                // see the project and session data.
                ActiveProject = project;
                SessionData = extraData;
                ActiveScene = await Internal_LoadScene(project, options);
            }
            catch (PresentationTaskException e)
            {
                Debug.LogException(e);
                OnTaskError?.Invoke(e);
                Dispose();
                return;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Dispose();
                return;
            }

            OnFinishLoad?.Invoke(ActiveScene, SessionData);
        }

        public Coroutine LeavePresentation()
        {
            // A second call after an unload has begun also lands here, because Unload clears
            // ActiveProject first.
            if (ActiveProject == null)
            {
                return null;
            }

            return StartCoroutine(Unload().ToCoroutine());
        }

        private async UniTask Unload()
        {
            ActiveProject = null;

            _loadingScreen.SetStatus("{Text.Exiting}", true);
            await _loadingScreen.ShowAsync();

            // Undo runs newest-first, e.g. with three tasks the order is 2, 1, 0.
            for (int i = _connectionTasks.Count - 1; i >= 0; i--)
            {
                await GetTask(i).Undo();
            }

            if (PhotonNetwork.IsConnected)
            {
                PhotonNetwork.Disconnect();
                // Waits for the disconnect to complete before turning offline mode off and hiding
                // the screen.
                await UniTask.WaitWhile(() => PhotonNetwork.IsConnected);
                PhotonNetwork.OfflineMode = false;
            }

            _loadingScreen.Hide();
            Dispose();
        }

        private async UniTask<XRScene> Internal_LoadScene(IXRProject project, JoinPresentationOptions options)
        {
            await _loadingScreen.ShowAsync();

            OnBeginLoad?.Invoke(project, SessionData);

            // Initialize all tasks
            _connectionTasks = _tasksService.GetTasks(project, options).ToList();

            // Execute all connection tasks
            await ExecuteAllTasks(5);

            _loadingScreen.Hide();

            // Single needs exactly one LoadProjectTask among the tasks; none or several throws,
            // which Internal_LoadProject treats as a general failure and resets.
            return _connectionTasks.FilterCast<LoadProjectTask>().Single().LoadedScene;
        }

        #region Task Handling
        /// <summary>
        /// Tasks run strictly in list order, each after the previous one finished;
        /// HandleTaskException always rethrows, so no later task starts after a failure.
        /// </summary>
        private async UniTask ExecuteAllTasks(int maxAttempts)
        {
            for (int taskIndex = 0; taskIndex < _connectionTasks.Count; taskIndex++)
            {
                try
                {
                    await ExecuteTask(GetTask(taskIndex), maxAttempts);
                }
                catch (System.Exception e)
                {
                    await HandleTaskException(e, taskIndex);
                }
            }
        }

        /// <summary>
        /// If task 3 fails, tasks 2, 1 and 0 are undone in that order while the failed task itself
        /// is not; the list is then cleared and the exception rethrown up to Internal_LoadProject.
        /// </summary>
        private async UniTask HandleTaskException(System.Exception e, int taskIndex)
        {
            for (int i = taskIndex - 1; i >= 0; i--)
            {
                await GetTask(i).Undo();
            }

            _connectionTasks.Clear();
            _loadingScreen.Hide();

            throw e;
        }

        private IPresentationTask GetTask(int index) => _connectionTasks[index];

        private async UniTask ExecuteTask(IPresentationTask task, int maxAttempts)
        {
            // Status is shown once per task, not once per attempt.
            SetStatus(task.Id);

            Exception lastException = null;
            // With maxAttempts 5, a retrying task that keeps failing runs five times with a 500 ms
            // pause after each failure, about 2.5 s, before its last exception is thrown.
            for (int tryCount = 0; tryCount < maxAttempts; tryCount++)
            {
                try
                {
                    await task.Execute();
                    return;
                }
                catch (Exception e)
                {
                    lastException = e;
                    await UniTask.Delay(500);
                    // The pause comes before this check, so a non-retrying task still waits 500 ms
                    // once before failing.
                    if (!task.RetryOnError)
                    {
                        // Don't try to run again the task, it has failed correctly.
                        break;
                    }
                }
            }

            // Every pass that does not return stores an exception, so this is null only when
            // maxAttempts is zero or less and nothing ran.
            if (lastException != null)
                throw lastException;
        }
        #endregion

        private void SetStatus(PresentationTaskId status)
        {
            // The loading screen gets the task's localization key while listeners get the raw id.
            _loadingScreen.SetStatus(status.LocalizationId(), true);
            OnChangeStatus?.Invoke(status);
        }

        /// <summary>
        /// Used after load failures and at the end of Unload.
        /// </summary>
        private void Dispose()
        {
            ActiveProject = null;
            ActiveScene = null;
            SessionData = null;
            _connectionTasks.Clear();
        }
    }
}
