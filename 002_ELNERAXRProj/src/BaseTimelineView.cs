/*
 * Base editor view for one timeline clip of type TClip, tying a clip selector, a play head, a
 * drawer, a track list, the typed player and the shared animation player together. Picking a clip
 * goes through Load, which records an undoable command whose do and undo both call OnOpen, so
 * opening and reverting share one path. OnOpen resets the play head, gives the drawer a drawable
 * built by the subclass, syncs the selector, opens or closes the typed player and allows editing
 * only while a clip is loaded. Player events lock editing during play and unlock it on pause or
 * stop. Clear undoes all of this when the project unloads or the clip's object is removed.
 */
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.XRPlatform;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using ELNERA.XRProjBase;
using Zenject;

namespace ELNERA.XRProj
{
    public abstract class BaseTimelineView<TPlayer, TClip> : SceneEditorView
        where TPlayer : ITimelinePlayer<TClip>
        where TClip : class, IXRTimeline
    {
        [SerializeField] private InteractableUIGroup _canvasGroup;
        [SerializeField] private InteractableUIGroup _propertiesGroup;
        [SerializeField] private ComponentInput _clipSelector;
        [SerializeField] private Toggle _previewToggle;
        [SerializeField] private Image _previewIndicator;

        [Inject] private PlayHead _playHead;
        [Inject] private UITrackList _trackList;
        [Inject] private Battlehub.UIControls.VirtualizingTreeView _treeView;
        [Inject] private ITimelineDrawer _drawer;
        [Inject] private IHotkeyManager _hotkeys;
        [Inject] private IUndoManager _undoManager;
        [Inject] private ITimelineSelection _selection;
        [Inject] private IEventSystem _eventSystem;

        public override bool ShowOnLoadScene => false;

        [Inject] protected IAnimationPlayer AnimationPlayer { get; private set; }
        [Inject] public TPlayer Player { get; private set; }

        protected TClip LoadedClip { get; set; }
        /// <summary>
        /// Called on manual play head moves, and by EnablePreview with the current time when
        /// preview is switched on.
        /// </summary>
        protected abstract void OnPlayHeadMoved(float time);
        protected abstract ITimelineDrawable InternalCreateDrawable(TClip item);

        protected override void Awake()
        {
            base.Awake();
            _playHead.Time = 0;
            _playHead.OnManualTimeChange += OnPlayHeadMoved;
            AnimationPlayer.OnStop.AddListener(OnStop);
            AnimationPlayer.OnPlay.AddListener(OnPlay);
            AnimationPlayer.OnPause.AddListener(OnPause);
            AnimationPlayer.OnEvaluate.AddListener(OnEvaluate);
            _eventSystem.AddListener<Events.ObjectRemovedEvent>(SceneObjectRemoved);
            // Space toggles play and pause through the hotkey manager, registered under this
            // view's Id.
            _hotkeys.RegisterCommand("TogglePlay", Id, false, TogglePlayPause, KeyCode.Space);

            _clipSelector.Init(typeof(TClip));
            _clipSelector.AllowNullValues = true;
            _clipSelector.OnChangeValue += (value) => { Load(value as IXRTimeline); };
            // The selector records no undo step itself; Load wraps the change in its own undo
            // command.
            _clipSelector.UseUndo = false;
            
            _previewToggle.onValueChanged.AddListener(EnablePreview);
            EnablePreviewVisuals(false);
            // Preview stays off and cannot be switched on until OnOpen loads a clip.
            _previewToggle.interactable = false;
        }

        private void EnablePreviewVisuals(bool enable)
        {
            // SetIsOnWithoutNotify changes the toggle without firing onValueChanged, so
            // EnablePreview is not re-entered.
            _previewToggle.SetIsOnWithoutNotify(enable);
            _previewIndicator.enabled = enable;
        }

        protected void EnablePreview(bool enable)
        {
            // Switching on evaluates the subclass at the current play head time; switching off
            // stops the animation player.
            if (enable) OnPlayHeadMoved(_playHead.Time);
            else AnimationPlayer.Stop();
            _previewIndicator.enabled = enable;
        }

        public override void ProjectUnloaded(XRScene rootScene)
        {
            Clear();
        }

        private void SceneObjectRemoved(Events.ObjectRemovedEvent e)
        {
            // Every TClip under the removed object is checked, so removing a parent of the loaded
            // clip also clears the view.
            if (LoadedClip != null && e.Target.GetComponentsInChildren<TClip>().Contains(LoadedClip))
            {
                Clear();
            }
        }

        public override void Show()
        {
            base.Show();
            if(LoadedClip != null) _drawer.Redraw();
        }

        public override void Hide()
        {
            base.Hide();
            EnablePreviewVisuals(false);
            EnablePreview(false);
        }

        public void Redraw()
        {
            _drawer.Redraw();
        }

        public void UpdateTracks()
        {
            _drawer.UpdateTracks();
        }

        private void Clear()
        {
            _drawer.Clear();
            _trackList.Clear();
            _selection.Clear();
            Player.Close();
            LoadedClip = null;
            SetEditionEnabled(false);
            EnablePreviewVisuals(false);
            _previewToggle.interactable = false;
            _clipSelector.Value = null;
        }

        public void Load(IXRTimeline newClip)
        {
            using (_undoManager.BeginGroupScope())
            {
                // Clearing the selection happens inside the same undo group as the clip switch.
                _selection.Modify(SelectionType.NONE, _selection.Clear);
                var oldClip = LoadedClip;
                // Redo opens the new clip and undo reopens the previous one, which may be null.
                _undoManager.AddCommand(
                    () => OnOpen(newClip), 
                    () => OnOpen(oldClip),
                    true, "Selection");
            }
        }

        private void OnOpen([CanBeNull]IXRTimeline timeline)
        {
            _playHead.Time = 0;
            // A timeline of another type casts to null and is treated as no clip.
            var clip = timeline as TClip;
            _drawer.OpenTimeline(clip != null ? InternalCreateDrawable(clip) : null);
            LoadedClip = clip;
            // The selector is only written when it shows a different timeline, as after an undo.
            if (_clipSelector.Value as IXRTimeline != timeline)
                _clipSelector.Value = timeline as Component;
            if (clip != null) PlayerOpen();
            else PlayerClose();
            EnablePreviewVisuals(false);
            _previewToggle.interactable = clip != null;
            SetEditionEnabled(clip != null);
        }

        private void SetEditionEnabled(bool enable)
        {
            _canvasGroup.SetEnabled(enable);
            _propertiesGroup.SetEnabled(enable);
        }
        
        private void PlayerOpen()
        {
            // Reopening the clip already held by the player is skipped; after Open the tree view
            // is expected to hold at least one item to expand.
            if (Player.Clip != LoadedClip)
            {
                Player.Open(LoadedClip);
                _treeView.Expand(_treeView.Items[0]);
            }
        }

        private void PlayerClose()
        {
            Player.Close();
        }

        protected virtual void OnPlay()
        {
            SetEditionEnabled(false);
        }

        private void OnPause()
        {
            SetEditionEnabled(true);
        }

        private void TogglePlayPause()
        {
            if(AnimationPlayer.IsPlaying)
            {
                AnimationPlayer.Pause();
            }
            else
            {
                AnimationPlayer.Play();
            }
        }

        private void OnStop()
        {
            // Stopping restores editing only when a clip is loaded.
            SetEditionEnabled(LoadedClip != null);
        }

        protected virtual void OnEvaluate(float time, PlayerState state)
        {
            // Subclasses can map player time to play head time; the default passes it through.
            _playHead.Time = GetPlayHeadTime(time);
            EnablePreviewVisuals(true);
        }

        protected virtual float GetPlayHeadTime(float playerTime)
        {
            return playerTime;
        }
    }
}
