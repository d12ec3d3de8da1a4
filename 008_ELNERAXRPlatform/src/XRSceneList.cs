/*
 * A radio-button list of XR scenes keyed by int, whose items show each scene's name and preview
 * image. XRSceneList adds nothing to its generic base.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRPlatform
{
    public class XRSceneItem : RadioButtonListItem<int, XRScene>
    {
        public TextMeshProUGUI NameText;
        public RawImage IconImage;

        protected override void ItemSetup(XRScene data)
        {
            NameText.text = data.name;
            IconImage.texture = data.PreviewImage;
        }
    }

    public class XRSceneList : RadioButtonListView<int, XRScene, XRSceneItem>
    {

    }
}
