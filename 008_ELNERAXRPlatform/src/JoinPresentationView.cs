using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.Events;

namespace ELNERA.XRPlatform
{
    /// <summary>
    /// Joins a project's presentation through its meeting lobby: creating or joining a room there
    /// raises OnClickJoin with the project and the room's options, for whoever starts the
    /// presentation.
    /// </summary>
    public class JoinPresentationView : MonoBehaviour
    {
        [SerializeField] private MeetingLobbyView _meetingLobby;

        private IXRProject _project;

        public UnityEvent<IXRProject, JoinPresentationOptions> OnClickJoin { get; } = new GenericEvent<IXRProject, JoinPresentationOptions>();

        private void Awake()
        {
            _meetingLobby.OnClickJoin += options => OnClickJoin.Invoke(_project, options);
        }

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
