using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

namespace ELNERA.XRPlatform
{
    /// <summary>
    /// Joins a project's presentation through its meeting lobby: it lists the projects of the
    /// library, and a project's join shows its lobby; creating or joining a room there raises
    /// OnClickJoin with the project and the room's options, for whoever starts the presentation.
    /// </summary>
    public class JoinPresentationView : MonoBehaviour
    {
        [SerializeField] private MeetingLobbyView _meetingLobby;
        [SerializeField] private JoinProjectList _projectList;

        [Inject] private IXRProjectLibrary _library;

        private IXRProject _project;

        public UnityEvent<IXRProject, JoinPresentationOptions> OnClickJoin { get; } = new GenericEvent<IXRProject, JoinPresentationOptions>();

        private void Awake()
        {
            _meetingLobby.OnClickJoin += options => OnClickJoin.Invoke(_project, options);
        }

        /// <summary>
        /// Lists the library's projects once it has read them, and follows its additions and
        /// removals; only a project with a local file can be presented.
        /// </summary>
        private void Start()
        {
            _projectList.OnClickJoin += id =>
            {
                if (_library.TryGetFile(id, out var file)) Show(file);
            };
            foreach (var item in _library) AddProject(item);
            _library.OnAdd.AddListener(AddProject);
            _library.OnRemove.AddListener(id =>
            {
                if (_projectList.HasItem(id)) _projectList.RemoveItem(id);
            });
        }

        private void AddProject(XRProjectLibraryItem item) => _projectList.AddItem(item.Id, item);

        /// <summary>
        /// Opens the meeting lobby of the project, listing its rooms.
        /// </summary>
        public void Show(IXRProject project)
        {
            _project = project;
            _meetingLobby.Show(project);
        }
    }
}
