/*
 * One slice of a RadialMenu: a radially filled panel image shown while pointed at, plus an icon
 * whose colour marks the highlight. CalculatePosition sets the slice's fill, rotation and pointing
 * direction and places the icon. VerifyIsInside then tests an input direction against that slice.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.BaseVR
{
    public class RadialMenuItem : MonoBehaviour
    {
        public float Angle { get; private set; }
        public float Area { get; private set; }
        public Image PanelImage;
        public Image IconImage;
        public Color DefaultColor = Color.white;
        public Color HighlightColor;

        Vector2 Direction { get; set; }
        public RadialMenuItemInfo Info { get; private set; }
        
        private bool _highlighted = false;

        public event Action OnSelected;

        void Awake()
        {
            SetSelected(false);
            SetHighlighted(false);
        }

        public void Setup(RadialMenuItemInfo info)
        {
            Info = info;
            IconImage.sprite = info.Icon;
        }

        public void CalculatePosition(FillOrigin origin, float fill, float angle, float iconDistance)
        {
            var rt = PanelImage.rectTransform;
            PanelImage.fillMethod = Image.FillMethod.Radial360;
            PanelImage.fillOrigin = (int)origin;
            PanelImage.fillAmount = fill;
            PanelImage.transform.localRotation = Quaternion.Euler(0, 0, angle);

            // Counter-rotates the icon so it stays upright inside the rotated panel.
            IconImage.transform.localRotation =
                Quaternion.Euler(0, 0, -PanelImage.transform.localEulerAngles.z);
            RectTransform iconRt = IconImage.rectTransform;

            Area = fill * 360;
            // Example: fill 0.25 and angle 45 give Area 90 and Angle 0, or -90 with a TOP origin.
            Angle = angle - fill * 180;
            if(origin == FillOrigin.TOP)
            {
                Angle -= 90;
            }

            var rotation = Quaternion.Euler(0, 0, Angle);
            Direction = rotation * Vector2.right;

            var localDir = Direction * iconDistance;

            // The offset is taken in the panel parent's local space and converted to a world
            // position.
            iconRt.position = rt.parent.TransformPoint(localDir);
        }

        public void SetHighlighted(bool highlighted)
        {
            // The colour changes only when the state flips.
            if(highlighted != _highlighted)
            {
                _highlighted = highlighted;
                IconImage.color = highlighted ? HighlightColor : DefaultColor;
            }
        }

        public bool VerifyIsInside(Vector2 input)
        {
            // With Area 90, inputs within 45 degrees of Direction count as inside.
            return Vector2.Angle(input, Direction) <= Area / 2f;
        }

        public void SetSelected(bool selected)
        {
            PanelImage.enabled = selected;
        }

        public void SelectedEvent()
        {
            OnSelected?.Invoke();
        }
    }
}
