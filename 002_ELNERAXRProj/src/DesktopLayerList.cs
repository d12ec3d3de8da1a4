/*
 * Forwards a new hierarchy selection to every layer row so each row can refresh its add and remove
 * buttons.
 */
using System.Collections.Generic;
using ELNERA.BaseUnity;
using ELNERA.XRProj;
using ELNERA.XRProjBase;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProj
{
    public class DesktopLayerList : DiListView<string, XRLayerManager, DesktopLayerItem>
    {
        public void SelectionChanged(List<XRLayerItem> selection)
        {
            foreach (var id in Items.Keys)
            {
                GetItem(id).OnSelectionChanged(selection);
            }
        }
    }
}
