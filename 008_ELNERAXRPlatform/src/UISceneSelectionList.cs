/*
 * Scene selection shown as a radio-button list. Each scene becomes an item keyed by its index, and
 * the list's item-selected events feed back into the presentation's selection through
 * ItemSelected.
 */
using ELNERA.XRProjBase;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRPlatform
{
    public class UISceneSelectionList : BaseUISceneSelection
    {
        [SerializeField, FormerlySerializedAs("SceneList")]
        private XRSceneList _sceneList;

        protected override void Start()
        {
            base.Start();
            _sceneList.OnItemSelected += ItemSelected;
        } 

        protected override void OnSelected(int index, XRScene scene)
        {
            _sceneList.SetSelected(index, true, false);
        }

        protected override void Internal_AddItem(int index, XRScene scene)
        {
            _sceneList.AddItem(index, scene);
        }
    }
}
