/*
 * Draws the timeline track for a TaskStep whose target is an XRAnimation, and offers edit and
 * create buttons for that animation. The buttons appear only while this step is the single
 * selected timeline item, driven by the TimelineSelectionChanged event that is subscribed in Awake
 * and unsubscribed in OnDestroy. While an edit is open in the animations view, each evaluation
 * re-evaluates the neighbouring procedure steps. When the edit finishes, the listener is removed,
 * the procedures tab is reselected and the tracks refresh. Every target change goes through
 * UpdateTarget, which updates the input field, the step, the track list and the procedures player.
 */
using ELNERA.XRProjBase;
using System;
using System.Collections;
using System.Linq;
using ELNERA.XRPlatform;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRProj
{
    public class StepTrackDrawer : ComponentTrackViewDrawer
    {
        public override Type ComponentType => typeof(TaskStep);

        [SerializeField] private Button _editButton;
        [SerializeField] private Button _createButton;
                        
        [Inject] private UITrackList _trackList;
        [Inject] private AnimationsView _animationView;
        [Inject] private ProceduresView _proceduresView;
        [Inject] private EditorSceneManager _sceneManager;
        [Inject] private ProceduresPlayer _player;
        [Inject] private IEventSystem _eventSystem;
        [Inject] private IAnimationProcessorService _animProcessor;
        [Inject] private AnimationAnalyzer _analyzer;

        private TaskStep _step;
        
        public override void OnInit(TimelineNode comp)
        {
            // _step is stored here and read by every later handler; the edit button is disabled
            // while the step has no target animation.
            _step = (TaskStep) comp;
            _editButton.interactable = _step.Target != null;
            
            base.OnInit(comp);
        }
        
        protected override void Awake()
        {
            base.Awake();
            // Both buttons start hidden until a selection event shows them.
            _editButton.gameObject.SetActive(false);
            _createButton.gameObject.SetActive(false);
            _editButton.onClick.AddListener(EditAnimation);
            _createButton.onClick.AddListener(CreateAnimation);
            _eventSystem.AddListener<TimelineSelectionChanged>(TimelineSelectionChanged);
        }

        private void OnDestroy()
        {
            _eventSystem.RemoveListener<TimelineSelectionChanged>(TimelineSelectionChanged);
        }

        protected override Type GetTargetType()
        {
            return typeof(XRAnimation);
        }

        protected override Component GetTarget()
        {
            return _step.Target;
        }

        protected override void SetTarget(Component target)
        {
            // A null target is ignored; otherwise the XRAnimation is taken from the chosen
            // component's GameObject.
            if (target != null)
            {
                UpdateTarget(target.GetComponent<XRAnimation>());
            }
        }

        private void TimelineSelectionChanged(TimelineSelectionChanged args)
        {
            // With only this step selected, both buttons show; with two items selected, or a
            // different single item, both hide.
            var editable = args.selectedItems.Count == 1 && args.selectedItems[0] == _step;
            SetEditButtonsActive(editable);
        }

        private void SetEditButtonsActive(bool active)
        {
            _editButton.gameObject.SetActive(active);
            _createButton.gameObject.SetActive(active);
        }
        
        private void EditAnimation()
        {
            StartCoroutine(EditAnimationRoutine());
        }

        private IEnumerator EditAnimationRoutine()
        {
            // The evaluate listener is attached before the edit opens and is removed in
            // FinishEdition.
            _animationView.Player.OnEvaluate.AddListener(OnEditEvaluate);
            yield return _animationView.EditAnimation(_step.Target, FinishEdition);
            
            // After editing, if the procedures player is on another step, it seeks to this step
            // and pauses so that this step is the one shown.
            if (_player.CurrentStep != _step) {
                _player.SeekTo(_step);
                _player.AnimationPlayer.Pause();
            }
        }
        
        private void CreateAnimation()
        {
            // The new animation is named after the step, added to the scene manager, set as the
            // target and then opened for editing.
            var anim = CreateAnimation(_step.name);
            UpdateTarget(anim);
            EditAnimation();
        }

        public void UpdateTarget(XRAnimation target)
        {
            Input.Value = target;
            _step.Target = target;

            UpdateTracks();
            _editButton.interactable = target != null;
            
            _player.OnDataChanged();
        }
        
        private void FinishEdition()
        {
            _animationView.Player.OnEvaluate.RemoveListener(OnEditEvaluate);

            // Both buttons are shown again after editing, whatever the current selection is.
            SetEditButtonsActive(true);
            
            if (_animationView.Tab.IsSelected) {
                _proceduresView.Tab.Select();
            }
            
            UpdateTracks();
        }

        private void OnEditEvaluate(float time, PlayerState playerState)
        {
            // Evaluation as seek
            var isPlaying = playerState.IsPlaying;
            // Neighbouring steps are pre- and post-evaluated on a seek or whenever playback is
            // stopped; during plain playback without a seek this is skipped.
            if (playerState.Seek || !isPlaying)
            {
                ProcedureUtilities.PreAndPostEvaluateProcedureSteps(_animProcessor, _player.Clip, _step, playerState);
            }
            
            if (playerState.Seek)
            {
                // FixAllErrors runs on the player's clip only for seeks.
                _analyzer.FixAllErrors(_player.Clip);
            }
        }

        private void UpdateTracks()
        {
            _trackList.UpdateTracks();
        }
        
        private XRAnimation CreateAnimation(string animName)
        {
            var anim = XRAnimation.Create(animName);
            // The new animation is marked not exposed before it is registered with the scene
            // manager.
            anim.Exposed = false;
            _sceneManager.AddObject(anim);
            return anim;
        }
    }
}
