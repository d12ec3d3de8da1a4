/*
 * Zenject installer for the animation view. It registers each built-in track template and every
 * custom template from the inspector as a separate ITrackTemplate binding. It then binds the
 * drag-and-drop manager, icon service, animation UI manager and group preset selector. Because
 * ITrackTemplate has many bindings, a List<ITrackTemplate> dependency, as in AnimationDropHandler,
 * receives all of them.
 */
using System.Collections.Generic;
using ELNERA.XRProjBase;
using Zenject;
using UnityEngine;

namespace ELNERA.XRProj
{
    public class AnimationViewInstaller : MonoInstaller
    {
        [SerializeField]
        private TrackIconService _iconService;
        
        [SerializeField]
        private List<ScriptableTrackTemplate> _customTemplates;
        
        [SerializeField]
        private ClipDragAndDropManager _dragAndDrop;
        
        [SerializeField]
        private GroupPresetSelector _groupPresetSelector;

        [SerializeField]
        private Transform _groupPresetParent;
        
        public override void InstallBindings()
        {
            InstallTrackTemplates();

            Container.Bind<ClipDragAndDropManager>().FromInstance(_dragAndDrop);
            Container.Bind<ITypeIconService>().FromInstance(_iconService);
            // NonLazy creates the manager and its new GameObject during installation rather than
            // on first injection, and AsSingle shares that one instance.
            Container.Bind<AnimationUIManager>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();
            // The selector is instantiated from the prefab under _groupPresetParent and is exposed
            // only through its interface.
            Container.Bind<IGroupPresetSelector>().To<GroupPresetSelector>().FromComponentInNewPrefab(_groupPresetSelector).UnderTransform(_groupPresetParent).AsSingle();
        }

        private void InstallTrackTemplates()
        {
            const string group = "Track";
            
            // Every template gets the group name as a constructor argument. TransformTrackTemplate
            // is bound directly and the others go through BindGenericTrack.
            Container.Bind<ITrackTemplate>().To<TransformTrackTemplate>().AsSingle().WithArguments(group);
            BindGenericTrack<LayerTrack, XRLayerManager>(group);
            BindGenericTrack<ColorTrack, XRObject>(group);
            BindGenericTrack<UVTrack, XRRenderer>(group);
            BindGenericTrack<SpinTrack, AxisTransform>(group);
            BindGenericTrack<VisibilityTrack, XRObject>(group);
            BindGenericTrack<HighlightTrack, XRObject>(group);
            BindGenericTrack<HotspotTrack, Hotspot>(group);
            BindGenericTrack<FrameTargetTrack, XRScene>(group);
            BindGenericTrack<PopupTrack, AxisTransform>(group);
            BindGenericTrack<AudioTrack, AxisTransform>(group);
            BindGenericTrack<ExternalAnimationTrack, ExternalAnimator>(group);
            
            foreach (var template in _customTemplates)
            {
                // Custom templates are bound as the serialized instances themselves rather than
                // being constructed by the container.
                Container.Bind<ITrackTemplate>().FromInstance(template);
            }
        }
        
        private void BindGenericTrack<TTrack, TTarget>(string group = "Track") where TTrack : ActionTrack where TTarget : Component
        {
            Container.Bind<ITrackTemplate>()
                .To<GenericTrackTemplate<TTrack, TTarget>>()
                .AsSingle()
                .WithArguments(group);
        }
    }
}
