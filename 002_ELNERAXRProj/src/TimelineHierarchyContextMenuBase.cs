/*
 * Shared hierarchy context menu for timeline clips of type TClip. It offers Open for a single
 * selected clip and opens any TClip that is double-clicked in a hierarchy item container,
 * selecting the view's tab and then loading the clip. The double-click handler is attached to a
 * static event, so the constructor registers the instance with IDisposeableService, and Dispose
 * removes the handler.
 */
using System;
using System.Collections.Generic;
using Battlehub.UIControls;
using Cysharp.Threading.Tasks;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ELNERA.XRProj
{
    public abstract class TimelineHierarchyContextMenuBase<TTimelineView, TPlayer, TClip> : HierarchyContextMenu, IDisposable
        where TTimelineView : BaseTimelineView<TPlayer, TClip> 
        where TPlayer : ITimelinePlayer<TClip>
        where TClip : TimelineNode, IXRTimeline
    {
        private readonly TTimelineView _view;
        private readonly EditorSceneManager _sceneManager;

        public TimelineHierarchyContextMenuBase(
            TTimelineView view,
            IDisposeableService disposeableService,
            EditorSceneManager sceneManager)
        {
            _view = view;
            _sceneManager = sceneManager;
            VirtualizingItemContainer.DoubleClick += ItemContainer_OnDoubleClick;
            disposeableService.OnDestroy(this);
        }

        public override void AddMenuItems(ContextMenuBuilder contextMenu, IReadOnlyList<Transform> selection)
        {
            // Open appears only when exactly one transform is selected and that transform carries
            // a TClip component.
            if(selection.Count == 1 && selection[0].TryGetComponent<TClip>(out var timeline))
            {
                contextMenu.AddOption("Open", () => Open(timeline));
            }
        }
        
        private async void Open(TClip timeline)
        {
            _view.Tab.Select();
            // Waiting one frame lets the tab selection take effect before Load runs.
            await UniTask.DelayFrame(1);
            _view.Load(timeline);
        }

        private void ItemContainer_OnDoubleClick(VirtualizingItemContainer sender, PointerEventData eventData)
        {
            if(sender.Item is Transform node && node.TryGetComponent<TClip>(out var timeline))
            {
                Open(timeline);
            }
        }

        public void Dispose()
        {
            VirtualizingItemContainer.DoubleClick -= ItemContainer_OnDoubleClick;
        }
    }
}
