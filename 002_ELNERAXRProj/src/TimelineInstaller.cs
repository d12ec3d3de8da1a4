/*
 * Zenject installer that binds the scene's timeline components as singletons under their own types
 * and every interface they implement, binds ITimelineSelection to one TimelineSelection and
 * registers two drawer pools told apart by ID.
 */
using UnityEngine;
using Zenject;

namespace ELNERA.XRProj
{
    public class TimelineInstaller : MonoInstaller
    {
        [SerializeField] private TimelineDrawer _drawer;
        [SerializeField] private TimelineGrid _grid;
        [SerializeField] private GridTimeManager _timeManager;
        [SerializeField] private PlayHead _playhead;
        [SerializeField] private XRProjBase.AnimationUiPlaybackButtons _playback;
        [SerializeField] private UITrackList _trackList;
        [SerializeField] private Battlehub.UIControls.VirtualizingTreeView _tracksView;
        
        [SerializeField] private ComponentDrawerPool _trackViewDrawer;
        [SerializeField] private ComponentDrawerPool _clipViewDrawer;

        public override void InstallBindings()
        {
            BindInterfaces
            (
                _grid,
                _timeManager,
                _drawer, 
                _playhead,
                _playback,
                _trackList,
                _tracksView
            );

            Container.Bind<ITimelineSelection>()
                .To<TimelineSelection>().AsSingle();

            // Consumers select a pool by injecting ComponentDrawerPool with the matching ID: the
            // TrackViewDrawer type for tracks, the UIClipItem type for clips.
            Container.BindInstance(_trackViewDrawer).WithId(typeof(TrackViewDrawer));
            Container.BindInstance(_clipViewDrawer).WithId(typeof(UIClipItem));

        }

        private void BindInterfaces(params object[] instance)
        {
            foreach (var i in instance)
                Container.BindInterfacesAndSelfTo(i.GetType()).FromInstance(i).AsSingle();
        }
    }
}
