/*
 * Editor tab that fills the object list once at Start with every library object not marked hidden,
 * keyed by its library id.
 */
using JetBrains.Annotations;
using TMPro;
using ELNERA.Localization;
using ELNERA.XRPlatform;
using ELNERA.XRProjBase;
using Zenject;
using ELNERA.BaseUnity;
using System.Collections.Generic;
using UnityEngine.UI;


namespace ELNERA.XRProj {
    public class LibraryObjectsView : EditorView {
        public LibraryObjectList List;
        // Injection
        [Inject] private LibraryManager _libManager;
        [Inject] ILibraryIconService _iconService;



        public override string Id => "Objects";

        void Start() {
            foreach (var obj in _libManager.Objects) {
                if (!obj.IsHidden) {
                    var item =List.AddItem(obj.GetLibraryId(), obj);

                    // The icon is resolved from the object's transform after the row is created,
                    // because the row's own setup sets only the name.
                    item.IconImage.sprite = _iconService.ResolveIcon(obj.transform);
                }
            }
        }
    }
}
