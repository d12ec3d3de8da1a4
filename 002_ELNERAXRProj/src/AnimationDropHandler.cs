/*
 * Handles drag-and-drop of scene objects onto a timeline UI area and turns each drop into one of
 * three actions. If a single object is dropped on a track group drawer, the group's action tracks
 * are retargeted to that object's components. If a single object carrying an XRAnimation is
 * dropped, that animation is loaded. Otherwise tracks are built from the templates that fit every
 * dropped object. Zenject injects the collaborators, the instance OnDrop packs them into DropData,
 * and the static OnDrop does the work, so other callers can drive it with their own DropData.
 */
using System.Collections.Generic;
using System.Linq;
using Battlehub.UIControls;
using ELNERA.XRProjBase;
using JetBrains.Annotations;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRProj
{
    [RequireComponent(typeof(Image))]
    public class AnimationDropHandler : MonoBehaviour, IDropItemHandler
    {
        [SerializeField] private TimelineDropMenuBuilder menuBuilder;

        private TimelineDrawer _timelineDrawer;
        private List<ITrackTemplate> _templates;

        private AnimationsView _animationsView;
        private AnimationUIManager _animationUIManager;

        /// <summary>
        /// Getter-only with no initializer, so it always reads false.
        /// </summary>
        public bool HideDraggedItemOnHover { get; }

        [Inject]
        public void Constructor(TimelineDrawer drawer, AnimationUIManager uiManager, List<ITrackTemplate> templates, AnimationsView animationsView)
        {
            _templates = templates;
            _timelineDrawer = drawer;
            _animationUIManager = uiManager;
            _animationsView = animationsView;
        }

        private void Awake()
        {
            // Moving to the first sibling makes this image draw beneath its siblings, so the rest
            // of the timeline UI stays on top.
            transform.SetAsFirstSibling();
        }

        public bool CanDrop(IReadOnlyList<Transform> draggableObjects)
        {
            // Any non-empty selection is accepted; the static OnDrop reads element 0 and relies on
            // this guard.
            return draggableObjects.Count != 0;
        }

        public void OnDrop(Vector2 screenPos, IReadOnlyList<Transform> draggableObjects)
        {
            var data = new DropData
            {
                templates = _templates,
                menuBuilder = menuBuilder,
                animationsView = _animationsView,
                animationUIManager = _animationUIManager,
                rectTransform = (RectTransform)transform,
                parent = _timelineDrawer.Timeline?.CastAs<TrackGroup>(),
                canvasCamera = GetComponentInParent<Canvas>().worldCamera
            };

            OnDrop(screenPos, draggableObjects, data);
        }

        public static void OnDrop(Vector2 screenPos, IReadOnlyList<Transform> draggableObjects, DropData data)
        {
            // Indexing throws on an empty list, so direct callers of this static overload must
            // pass at least one object.
            var firstObj = draggableObjects[0];

            // Retargeting wins over loading an animation. Multi-object drops, and single objects
            // that match neither case, fall through to track creation.
            if (draggableObjects.Count == 1)
            {
                if (DropInTrackGroup(data, out TrackGroup trackGroup))
                {
                    ChangeTargetGroup(firstObj, trackGroup);
                    return;
                }

                if (firstObj.TryGetComponent(out XRAnimation animation))
                {
                    data.animationsView.Load(animation);
                    return;
                }
            }
            
            CreateTracks(screenPos, draggableObjects, data);
        }

        private static bool DropInTrackGroup(DropData data, out TrackGroup trackGroup)
        {
            // Looks at the handler's own rect, not at the dragged object, so this only succeeds
            // when the handler sits on a group drawer.
            var drawer = data.rectTransform.GetComponent<TrackGroupDrawer>();
            trackGroup = null;
            
            if (drawer == null)
            {
                return false;
            }
            
            // A reference cast, so it throws if the drawer's target is not a TrackGroup.
            trackGroup = (TrackGroup)drawer.Target;
            return true;
        }

        private static void ChangeTargetGroup(Transform draggableObj, TrackGroup trackGroup)
        {
            // All retargets in the loop form one undo step, so a single undo restores every track.
            UndoManager.Instance.BeginGroup();
            
            foreach (var track in trackGroup.Children.FilterCast<ActionTrack>())
            {
                // Tracks whose target type the dropped object lacks are left unchanged.
                Component newComp = draggableObj.GetComponent(track.TargetType);
                Component oldComp = track.Target;
                
                if (newComp != null)
                {
                    // The old target is captured before assignment so the undo action can restore
                    // it. The change is registered and then applied here directly.
                    UndoManager.Instance.AddCommand(() => track.Target = newComp, () => track.Target = oldComp, false, "");
                    track.Target = newComp;
                }
            }
            
            UndoManager.Instance.EndGroup();
        }

        private static void CreateTracks(Vector2 screenPos, IReadOnlyList<Transform> draggableObjects, DropData data)
        {
            // With no animation loaded, one is created and its timeline becomes the parent, so the
            // new tracks have a group to join.
            if (data.animationUIManager.Timeline?.DataItem == null)
            {
                data.animationUIManager.CreateAnimation();
                data.parent = data.animationUIManager.Timeline.CastAs<TrackGroup>();
            }

            TrackGroup parent = data.parent;
            AnimationUIManager animManager = data.animationUIManager;
            
            // A template is kept only if every dropped object has its target type. With three
            // objects of which two have it, the template is skipped.
            ITrackTemplate[] templates = data.templates
                .Where(template => draggableObjects.All(t => t.TryGetComponent(template.TargetType, out _))).ToArray();
            
            // Makes one track per dropped object from the matching component, parents it to the
            // captured group and adds it through the manager. The menu also uses it as a callback.
            void CreateTrack(ITrackTemplate template)
            {
                draggableObjects.Select(trans => trans.GetComponent(template.TargetType))
                    .Select(template.CreateTrack)
                    .ForEach(track => animManager.AddNewTrack(track.WithParent(parent)));
            }

            // One match builds tracks at once. Several matches open a menu at the drop point, and
            // none does nothing.
            if (templates.Length == 1)
            {
                CreateTrack(templates[0]);
                return;
            }

            if (templates.Length != 0 && ScreenPositionToRect(out Vector3 position)) 
            {
                // The menu only opens if the screen point projects onto the handler's rect through
                // the canvas camera.
                data.menuBuilder.Open(position, templates, CreateTrack);
            }

            bool ScreenPositionToRect(out Vector3 position)
            {
                return RectTransformUtility.ScreenPointToWorldPointInRectangle(data.rectTransform, screenPos, data.canvasCamera, out position);
            }
        }

        /// <summary>
        /// Hover feedback is not used; these three callbacks do nothing.
        /// </summary>
        void IDropItemHandler.OnBeginHover(Vector2 screenPos, IReadOnlyList<Transform> draggableObjects) { }
        void IDropItemHandler.OnHover(Vector2 screenPos, IReadOnlyList<Transform> draggableObjects) { }
        void IDropItemHandler.OnEndHover(IReadOnlyList<Transform> draggableObjects) { }

        /// <summary>
        /// Carries everything the static OnDrop needs, so it can run without a handler instance.
        /// </summary>
        public struct DropData
        {
            [CanBeNull]public TrackGroup parent;
            public Camera canvasCamera;
            public IReadOnlyList<ITrackTemplate> templates;
            public RectTransform rectTransform;
            public TimelineDropMenuBuilder menuBuilder;
            public AnimationUIManager animationUIManager;
            public AnimationsView animationsView;
        }
    }
}
