/*
 * List view of library objects keyed by strings. Each row shows the object's library id as its
 * name, and the caller sets the icon.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine.UI;
using TMPro;


namespace ELNERA.XRProj {

    public class LibraryObjectItem : ListViewItem<string, LibraryObject> {
        public Image IconImage;
        public TextMeshProUGUI NameText;
        protected override void ItemSetup(LibraryObject data) {
            NameText.text = data.GetLibraryId();
        }
    }


    public class LibraryObjectList : DiListView<string, LibraryObject, LibraryObjectItem> {
    }

}
