/*
 * Timeline panel for XRAnimation clips that adds a recording mode and a temporary editing session
 * to the base timeline view. EditAnimation clears the loaded clip, selects the tab and stores a
 * callback. One frame later it loads the requested clip and shows the border and complete button.
 * CompleteEdition unloads the clip, hides the button and border, and invokes the callback once.
 * Moving the play head or pressing play first runs the analyzer's error fixing on exposed clips
 * outside an editing session, and while not recording a play-head move seeks and pauses the
 * animation player.
 */
using System.Collections;
using ELNERA.XRPlatform;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRProj
{
    public class AnimationsView : BaseTimelineView<IAnimationPlayer, XRAnimation>
    {
        public const string ID = "Timeline";

        [Space, SerializeField] private Button _completeButton;
        [SerializeField] private Graphic _bordersGraphic;
        [SerializeField] private Color _recordingColor = Color.red;
        [SerializeField] private Color _editingColor = Color.green;

        private bool _isRecording = false;
        private System.Action _onCompleteEdition = default;
        
        public override string Id => ID;
        /// <summary>
        /// Setting true re-seeks the animation player to its current time; either value sets border
        /// visibility to the value and its colour to the recording or editing colour.
        /// </summary>
        public bool IsRecording
        {
            get => _isRecording;
            set
            {
                _isRecording = value;

                if (_isRecording)
                    AnimationPlayer.Seek(AnimationPlayer.Time);
                    
                _bordersGraphic.enabled = value;
                _bordersGraphic.color = _isRecording ? _recordingColor : _editingColor;
            }
        }

        /// <summary>
        /// Editing state is read from the complete button's active flag rather than a separate
        /// field; Awake and SetEditing are where it changes.
        /// </summary>
        public bool IsEditing => _completeButton.gameObject.activeSelf;

        protected override void Awake()
        {
            base.Awake();
            _completeButton.onClick.AddListener(CompleteEdition);
            _completeButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Runs the IsRecording setter with false, which hides the border at startup.
        /// </summary>
        private void Start() => IsRecording = false;

        [Inject] private AnimationAnalyzer _analyzer;

        public override void Hide()
        {
            base.Hide();
            
            // A session still open when the view hides is completed here, so its callback still
            // runs.
            if (_onCompleteEdition != default)
                CompleteEdition();

            if (Player.IsPlaying)
                Player.Pause();
        }

        protected override void OnPlayHeadMoved(float time)
        {
            FixAllAnimationErrors();

            // While recording the player is left alone; otherwise it jumps to the play-head time
            // and pauses, so scrubbing previews a single frame.
            if (!IsRecording)
            {
                AnimationPlayer.Seek(time);
                AnimationPlayer.Pause();
            }
        }
        
        protected override void OnPlay()
        {
            base.OnPlay();
            FixAllAnimationErrors();
        }

        private void FixAllAnimationErrors()
        {
            // Skipped during an editing session and for clips whose Exposed flag is false.
            if (LoadedClip.Exposed && !IsEditing)
                _analyzer.FixAllErrors(LoadedClip);
        }

        protected override ITimelineDrawable InternalCreateDrawable(XRAnimation item) => 
            DrawablesHelpers.BuildAndInit<TrackGroupDrawable>(item);

        public Coroutine EditAnimation(XRAnimation timeline, System.Action onCompleteEdition)
        {
            // The clip is cleared now and the new one loaded a frame later in EditRoutine, after
            // the tab switch.
            LoadedClip = default;
            Tab.Select();
            _onCompleteEdition = onCompleteEdition;
            
            return StartCoroutine(EditRoutine(timeline));
        }

        private IEnumerator EditRoutine(XRAnimation timeline)
        {
            yield return null;
            Load(timeline);

            SetEditing(true);
            EnablePreview(true);
        }

        private void CompleteEdition()
        {
            Load(default);
            
            SetEditing(false);
            // Cleared after invoking, so a later Hide does not complete the same session again.
            _onCompleteEdition?.Invoke();
            _onCompleteEdition = default;
        }

        private void SetEditing(bool editing)
        {
            _bordersGraphic.enabled = editing;
            _completeButton.gameObject.SetActive(editing);
        }
    }
}
