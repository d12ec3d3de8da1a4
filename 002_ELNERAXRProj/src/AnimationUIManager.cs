/*
 * Runs the animation timeline editor: creating, grouping, deleting, copying, pasting and inverting
 * tracks and clips, setting track targets, and handling group presets. Most actions have a
 * matching Can... query. Each action works on the selection held by the base class. Edits are
 * recorded as UndoManager commands, and several run in group scopes so that many steps undo as
 * one. The copy buffers hold the selected node itself, and paste clones it. Clip changes go
 * through ActionTrackUIHelpers, and new tracks are retimed to their group's end and get
 * pre-extrapolation set from the animation analyzer.
 */
using Battlehub.UIControls;
using ELNERA.BaseUnity;
using ELNERA.Localization;
using ELNERA.XRProjBase;
using Sirenix.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRProj
{
    public class AnimationUIManager : TimelineUIManager
    {
        #region Fields

        [Inject] private AnimationsView _animView;
        [Inject] private EditorSceneManager _sceneManager;
        [Inject] private SelectTargetWindow _targetWindow;
        [Inject] private IAnimationPlayer _animationPlayer;
        [Inject] private IProceduresPlayer _procedurePlayer;
        [Inject] private ISelectionManager _selectionManager;
        [Inject] private IAnimationProcessorService _animationService;
        [Inject] private AnimationAnalyzer _animationAnalyzer;
        [Inject] private IGroupPresetSelector _groupPresetSelector;
      
        /// <summary>
        /// Copy buffer for tracks. CopyTrack stores the selected track itself, paste works from a
        /// clone, and DuplicateTrack clears it afterwards.
        /// </summary>
        [SerializeField] private TimelineTrack _copyTrack;
        /// <summary>
        /// Copy buffer for clips, used the same way as _copyTrack.
        /// </summary>
        [SerializeField] private TimelineClip _copyClip;

        #endregion

        #region Awake

        protected override void Awake()
        {
            base.Awake();
            // Ctrl+D duplicates the selection and Ctrl+G groups it. The two commands pass
            // different allowMouseOver values.
            Hotkeys.RegisterCommand("Duplicate", "Timeline", allowMouseOver: false, DuplicateSelection, KeyCode.D, HotkeyFlags.Ctrl);
            Hotkeys.RegisterCommand("GroupSelection", "Timeline", allowMouseOver: true, CreateGroupForSelection, KeyCode.G, HotkeyFlags.Ctrl);
        }

        #endregion

        #region Tracks

        public void CreateAnimation()
        {
            var animation = XRAnimation.Create("New Animation");
            animation.Exposed = true;
            _sceneManager.AddObject(animation);

            _animView.Load(animation);
        }

        public bool CanCreateGroupForSelection()
        {
            if (this.Timeline?.DataItem == null)
                return false;
            if (this.Selection.Count == 0 || this.Selection.Type != SelectionType.TRACK)
                return false;
            // The timeline's own root node can't be moved into a group.
            if (this.Selection.Any(node => node == this.Timeline.DataItem))
                return false;
            return true;
        }

        public void CreateGroupForSelection()
        {
            if (!CanCreateGroupForSelection())
                return;

            // The group scope makes detaching every track and adding the new group a single undo
            // step.
            using (UndoManager.BeginGroupScope())
            {
                var group = XRNode.New<TrackGroup>("New group");
                var tracks = this.Selection.Cast<TimelineTrack>().ToList();
                // The new group goes under the first selected track's parent. Selected tracks
                // under other parents are still moved into it.
                var oldParent = tracks[0].GetParent();

                foreach (var track in tracks)
                {
                    // Each track is detached from its parent and its drawable deleted before it
                    // joins the group, so it isn't shown twice once the group is added.
                    track.GetParent().Remove(track);
                    DeleteTrack(track);
                    group.Add(track);
                }

                AddNewTrack(group, oldParent, new(true, true));
            }
        }

        protected override bool CanDeleteSelection(SelectionType selectionType)
        {
            // Deletion is offered only when clips or tracks are selected.
            return selectionType is SelectionType.CLIP or SelectionType.TRACK;
        }

        protected override bool CanDelete(TimelineNode item)
        {
            if (item is TimelineClip)
                return true;
            // A track with no parent, such as the timeline root, can't be deleted.
            if (item is TimelineTrack track && track.GetParent() != null)
                return true;
            return false;
        }

        public override float GetStart(TimelineNode item)
        {
            // Throws if the item is not a TimelineClipNode; the base class is expected to call this
            // only for clips.
            return ((TimelineClipNode)item).Start;
        }

        public override float GetDuration(TimelineNode item)
        {
            // Like GetStart, this cast throws for nodes that aren't clip nodes.
            return ((TimelineClipNode)item).Duration;
        }

        protected override ITrackDrawable AddNewTrack(TimelineNode trackData, TimelineNode groupData, AddTrackOptions options)
        {
            // Unless custom timing is kept, the track starts where the group currently ends. For
            // example, if the group's content ends at 4.5, the new track starts at 4.5. Both casts
            // throw if the nodes aren't a TrackGroup and a TimelineTrack.
            if (!options.KeepCustomTiming)
            {
                var group = (TrackGroup)groupData;
                var track = (TimelineTrack)trackData;
                var endTime = group.GetEndTime();
                track.Start = endTime;
            }

            var t = base.AddNewTrack(trackData, groupData, options);
            // Pre-extrapolation is set after the base class has added the track, so the new
            // track's clips are checked together with the loaded animation data.
            FixPreExtrapolation((TimelineTrack)trackData);
            return t;
        }

        private void FixPreExtrapolation(TimelineTrack track)
        {
            var actionTracks = track.GetComponentsInChildren<ActionTrack>();
            // While the animations view is editing, data comes from the procedure player's clip.
            // Otherwise it comes from the animation player's clip, wrapped in an array.
            var clipsData = this._animView.IsEditing ?
                _animationAnalyzer.GetData(_procedurePlayer.Clip) :
                _animationAnalyzer.GetData(new[] { _animationPlayer.Clip });
            var preExtrapolationErrorChecker = _animationAnalyzer.GetErrorChecker<PreExtrapolationErrorChecker>();

            foreach (var actionTrack in actionTracks)
                foreach (var clip in actionTrack.Clips)
                {
                    if (clip is not TimelineClipWithExtrapolation exclip)
                        continue;

                    // Each clip that supports extrapolation has pre-extrapolation switched on or
                    // off by the checker, based on its track's target and the analyzed data. Other
                    // clips are skipped.
                    exclip.SetPreExtrapolationEnabled(preExtrapolationErrorChecker.ShouldEnablePreExtrapolation(exclip, actionTrack.Target, clipsData));
                }
        }

        public bool CanAddNewTrack()
        {
            return Timeline != null && Timeline.DataItem != null;
        }

        public bool CanAddNewTrack(Type trackTargetType)
        {
            // The target type isn't checked; only the presence of a timeline with data matters.
            return CanAddNewTrack();
        }

        private TrackGroup GetTargetParent()
        {
            // With a single track selected, a group receives new tracks itself, and any other
            // track passes them to its parent. With any other selection, the timeline root is
            // used.
            if (this.Selection.Count == 1 && this.Selection.Type == SelectionType.TRACK)
            {
                var track = (TimelineTrack)this.Selection[0];
                return track as TrackGroup ?? track.GetParent();
            }

            return this.Drawer.Timeline.CastAs<TrackGroup>();
        }

        public ITrackDrawable AddNewTrack(TimelineTrack track)
        {
            return AddNewTrack(track, AddTrackOptions.Default);
        }

        private ITrackDrawable AddNewTrack(TimelineTrack track, AddTrackOptions options)
        {
            var parent = track.GetParent().Or(GetTargetParent);
            return AddNewTrack(track, parent, options);
        }

        #endregion

        #region Selection

        public bool CanChooseTarget()
        {
            // Every selected node must be an ActionTrack. A TRACK selection with no items passes
            // the loop and returns true.
            if (this.Selection.Type != SelectionType.TRACK)
                return false;
            for (int i = 0; i < Selection.Count; i++)
            {
                if (this.Selection[i] is not ActionTrack)
                    return false;
            }

            return true;
        }

        public void ChooseTarget()
        {
            // The component picked in the window is passed to UndoSetTarget.
            _targetWindow.Show(typeof(XRObject), null, UndoSetTarget, false);
        }

        public bool CanInvertSelectedTarget()
        {
            return this.Selection.Type == SelectionType.CLIP || this.Selection.Type == SelectionType.TRACK;
        }

        public void InvertSelectedTarget()
        {
            if (this.Selection.Type != SelectionType.CLIP && this.Selection.Type != SelectionType.TRACK)
                return;

            // An inversion undoes itself, so undo inverts the same nodes again, in reverse order.
            var items = this.Selection.ToList();
            // The selection is copied to a list, so later changes to the selection don't change
            // what redo and undo act on.
            UndoManager.AddCommand(() => Invert(items), () => Invert(Enumerable.Reverse(items)), true);
        }

        private void Invert(IEnumerable<TimelineNode> items)
        {
            foreach (TimelineNode item in items)
            {
                if (item is TimelineClip clip)
                    _animationService.Invert(clip);
                else if (item is TimelineTrack track)
                    _animationService.Invert(track);
                else
                    Debug.LogError("Could not invert " + item.GetType().Name);
            }

            // Views are refreshed once, after every item has been inverted. A node that is neither
            // a clip nor a track is logged and skipped.
            _animView.UpdateTracks();
        }

        #endregion

        #region Copy/Paste (Объекты)

        public bool CanUseSelection()
        {
            // Requires a selection made up only of action tracks and exactly one selected scene
            // object. That object must have a component of the first selected track's TargetType;
            // the other tracks' types aren't checked here.
            return IsActionTrack() && _selectionManager.Count == 1 && _selectionManager[0].TryGetComponent(((ActionTrack)this.Selection[0]).TargetType, out _);
        }

        public void UseSelection()
        {
            var res = _selectionManager[0];
            if (res != null)
                UndoSetTarget(res);
        }

        private bool IsActionTrack()
        {
            if (this.Selection.Type == SelectionType.TRACK)
                return this.Selection.All(s => s is ActionTrack);
            return false;
        }

        private void UndoSetTarget(Component target)
        {
            var tracks = this.Selection.Cast<IActionTrack>().ToList();
            // Old targets are captured before the command is recorded, so undo gives each track
            // back its own earlier target by index.
            var oldTargets = tracks.Select(track => track.Target).ToList();
            UndoManager.AddCommand(
                () =>
                {
                    foreach (var track in tracks)
                    {
                        // Each track takes the component of its own TargetType from the chosen
                        // object, so tracks of different types can share one object. GetComponent
                        // yields null when the object lacks that type.
                        var t = target.GetComponent(track.TargetType);
                        track.Target = t;
                    }
                }, () =>
                {
                    for (var i = 0; i < tracks.Count; i++) tracks[i].Target = oldTargets[i];
                }, true);
        }

        #endregion

        #region Copy-Paste операции с треками \ событиями\.. и тд

        public bool CanDuplicateSelection()
        {
            if (this.Selection.Count != 1)
                return false;
            // A track can be duplicated unless it is the timeline root.
            if (this.Selection.Type == SelectionType.TRACK && this.Selection[0] != this.Timeline.DataItem)
                return true;
            if (this.Selection.Type == SelectionType.CLIP)
                return true;

            return false;
        }

        public void DuplicateSelection()
        {
            if (!CanDuplicateSelection())
                return;

            switch (this.Selection.Type)
            {
                case SelectionType.CLIP:
                    DuplicateClip();
                    break;
                case SelectionType.TRACK:
                    DuplicateTrack();
                    break;
                default:
                    Debug.LogError($"Duplication for {Selection.Type} was not implemented");
                    break;
            }
        }

        private void DuplicateTrack()
        {
            // Duplicating reuses the copy buffer and then clears it, so any track copied earlier
            // is lost.
            CopyTrack();
            PasteTrack(_copyTrack);
            _copyTrack = null;
        }

        private void DuplicateClip()
        {
            CopyClip();
            PasteClip(_copyClip);
            _copyClip = null;
        }

        /// <summary>
        /// These report whether a buffer holds something to paste, not whether copying is allowed.
        /// </summary>
        private bool CanCopyTrack => _copyTrack != null;
        private bool CanCopyClip => _copyClip != null;

        public bool CanCopySelection()
        {
            if (this.Selection.Count != 1)
                return false;
            if (this.Selection.Type == SelectionType.TRACK && this.Selection[0] != this.Timeline.DataItem)
                return true;
            if (this.Selection.Type == SelectionType.CLIP)
                return true;
            return false;
        }

        public bool CanPasteSelection()
        {
            // The selection's type must match the kind of buffer that is filled, because the
            // selected node decides where the paste goes.
            if (this.Selection.Type == SelectionType.TRACK && CanCopyTrack)
                return true;
            if (this.Selection.Type == SelectionType.CLIP && CanCopyClip)
                return true;

            return false;
        }

        public void CopySelection()
        {
            if (!CanCopySelection())
                return;

            switch (this.Selection.Type)
            {
                case SelectionType.CLIP:
                    CopyClip();
                    break;
                case SelectionType.TRACK:
                    CopyTrack();
                    break;
                default:
                    Debug.LogError($"Copy for {Selection.Type} was not implemented");
                    break;
            }
        }

        public void PasteSelection()
        {
            if (!CanPasteSelection())
                return;

            switch (this.Selection.Type)
            {
                case SelectionType.CLIP:
                    PasteClip(_copyClip);
                    break;
                case SelectionType.TRACK:
                    PasteTrack(_copyTrack);
                    break;
                default:
                    Debug.LogError($"Paste for {Selection.Type} was not implemented");
                    break;
            }
        }

        private void CopyTrack()
        {
            _copyTrack = (TimelineTrack)this.Selection[0];
        }

        public void PasteTrack(TimelineTrack track)
        {
            var parentTrack = (TimelineTrack)Selection[0];
            var newTrack = XRNodeUtils.CreateClone<TimelineTrack>(track);
            // The exact type is compared. If the selected track is a TrackGroup or an XRAnimation,
            // the clone goes inside it; otherwise the clone goes into the selected track's parent.
            var parentGroup = parentTrack.GetType() == typeof(TrackGroup) || parentTrack.GetType() == typeof(XRAnimation) ? (TrackGroup)parentTrack : parentTrack.GetParent();
            AddNewTrack(newTrack, parentGroup, new AddTrackOptions(true, true));
        }
        
        private void CopyClip()
        {
            _copyClip = (TimelineClip)this.Selection[0];
        }

        private void PasteClip(TimelineClip clip)
        {
            var targetTrack = ((TimelineClip)Selection[0]).GetTrack();
            var newClip = XRNodeUtils.CreateClone<TimelineClip>(clip);
            // The pasted clip starts where the track's last clip ends. For example, if that clip
            // runs from 2 to 3, the new clip starts at 3, and AddClip moves it further if the
            // track refuses it.
            newClip.Start = targetTrack.Clips.Last().GetEndTime();
            using (UndoManager.BeginGroupScope())
            {
                // If the track has no row in the list, no clip is added, but the selection still
                // switches to the new clip.
                if (this.UITrackList.TryGetItem(targetTrack.GetInstanceID(), out var drawTrack))
                    ActionTrackUIHelpers.AddClip(this.UITrackList, drawTrack.Data, newClip, UndoManager);

                // The selection change is in the same group scope, so undoing the paste also
                // restores the earlier selection.
                this.Selection.Modify(SelectionType.CLIP, () =>
                {
                    this.Selection.Clear();
                    this.Selection.Add(newClip);
                });
            }
        }
      
        protected override void Internal_DeleteClips(IEnumerable<TimelineNode> clips)
        {
            clips.ForEach(item =>
            {
                var clip = (TimelineClip)item;
                // Each clip's track is reset through the animation service before the clip's
                // removal is recorded.
                _animationService.Reset((TimelineTrack)clip.GetTrack());
                var actionTrack = clip.GetTrack();
                var drawTrack = TracksView.FindDrawable(actionTrack);
                ActionTrackUIHelpers.DeleteClip(UITrackList, drawTrack, clip, UndoManager);
            });
        }

        protected override void Internal_DeleteTracks(IEnumerable<TimelineNode> tracks)
        {
            int Depth(TimelineTrack track) => track.GetDepth();

            // Tracks with no parent, or with no row in the list, are skipped. The rest are deleted
            // deepest first, so nested tracks are removed before the groups that contain them.
            tracks.Cast<TimelineTrack>()
                .Where(track => track.GetParent() != null && UITrackList.HasItem(track.GetInstanceID()))
                .OrderByDescending(Depth)
                .ForEach(track =>
                {
                    _animationService.Reset(track);
                    // Leaving running clips and deleting the track form one undo step per track.
                    using (UndoManager.BeginGroupScope())
                    {
                        RemoveChildren(track);
                        DeleteTrack(track);
                    }
                });
        }
        #endregion
        
        #region Rename

        public override bool CanRenameTrack(TimelineNode track)
        {
            // Only groups can be renamed.
            return track is TrackGroup;
        }

        #endregion
        
        #region Presets

        public IReadOnlyList<GroupPresetTemplate> GetLastPresetTemplates()
        {
            // Offers the first five presets in the collection's order.
            return _groupPresetSelector.GetCollection()
                .GroupPreset
                .Take(5)
                .Select(file => new GroupPresetTemplate(file))
                .ToList();
        }
        
        public void AddNewTrack(ITrackTemplate template)
        {
            Component target = null;
            if (_selectionManager.Count == 1)
            {
                // With one scene object selected, its component of the template's type is offered
                // as the default target. The window's callback builds the track for whatever
                // target is picked.
                target = _selectionManager[0].GetComponent(template.TargetType);
            }

            _targetWindow.Show(
                template.TargetType,
                target,
                (Component target)=> AddNewTrack(template.CreateTrack(target)),
                false
            );
        }

        public void LoadGroup()
        {
            _groupPresetSelector.Show("{Text.Animation.TemplateWindow}".GetLocalizedText());
        }
        
        public bool CanLoadGroup()
        {
            return Selection != null && Selection.Count > 0;
        }

        public void SaveTemplate()
        {
            if (CanSaveTemplate())
                CreateGroup((TrackGroup)Selection[0]);
        }

        public bool CanSaveTemplate()
        {
            // The exact type is compared, so subclasses of TrackGroup can't be saved as templates.
            return Selection != null && Selection.Count > 0 && Selection[0].GetType() == typeof(TrackGroup);
        }

        public void PasteGroup(TrackGroup preset)
        {
            var parentTrack = (TimelineTrack)Selection[0];
            // Unlike PasteTrack, this uses a type test, so any TrackGroup subclass receives the
            // preset itself. Other tracks pass it to their parent.
            var parentGroup = parentTrack is TrackGroup parentGroup1 ? parentGroup1 : parentTrack.GetParent();
            
            // The preset's transform is moved under the target group before the track is added to
            // the timeline.
            preset.transform.SetParent(parentGroup.transform);
            AddNewTrack(preset, parentGroup, new AddTrackOptions(true, true));
        }
        
        private void CreateGroup(TrackGroup track)
        {
            _groupPresetSelector.Create(new GroupPresetObject(track.name, track.gameObject));
        }

        #endregion
        
        
        private void RemoveChildren(TimelineTrack track)
        {
            // The play time and the clips running at that time are captured once. Redo calls
            // OnExit on each clip. Undo calls OnEnter with the clip's normalized time at that same
            // play time, not at the time of the undo.
            var playTime = _animationPlayer.Time;
            var clips = track.GetClipsAt(playTime).ToArray();

            UndoManager.AddCommand(
            ()=>
            {
                clips.ForEach(clip =>
                {               
                    _animationService.OnExit(clip.GetTrack(), clip);
                });
            },
            ()=>
            {
                clips.ForEach(clip =>
                {
                    _animationService.OnEnter(clip.GetTrack(), clip, clip.GetNormalizedTime(playTime));
                });
            }, true);
        }
    }
}
