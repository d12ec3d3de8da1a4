/*
 * Runs a pie menu for one VR controller. Pressing the trackpad or thumbstick opens it, the touch
 * direction picks a segment, and releasing the same input confirms. Items are laid out again in
 * equal slices on every AddItem. _open records which input opened the menu, so the other input is
 * ignored until release. The visual appears only if the press lasts MIN_CLICK_TIME_TO_SHOW, and a
 * client that does not own the controller removes this component after joining a room.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ELNERA.BaseUnity;
using ELNERA.Localization;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace ELNERA.BaseVR
{
    public class RadialMenu : MonoBehaviour
    {
        private enum OpenMode
        {
            None,
            Thumbstick,
            Trackpad
        }

        public FillOrigin ImageFillOrigin = FillOrigin.RIGHT;
        public RadialMenuItem ItemPrefab;
        public RectTransform Container;
        [FormerlySerializedAs("OutterBorderDistance")]
        public float OuterBorderDistance = .3f;
        public float InnerBorderDistance = .1f;
        public event Action<string> OnItemSelected;
        public event Action OnNoneSelected;
        /// <summary>
        /// When set and returning false, Update does nothing, so neither opening nor release is
        /// handled that frame.
        /// </summary>
        public Func<bool> CanOpen { get; set; }

        public TMPro.TextMeshProUGUI TooltipText;
        public string DefaultTooltip = "Selecione uma ferramenta";
        public const float MIN_CLICK_TIME_TO_SHOW = .15f;

        public VRController Controller;

        private DisplayGroup _display;
        private readonly List<RadialMenuItem> _instances = new List<RadialMenuItem>();

        private RadialMenuItem _lastValidItem;

        private OpenMode _open = OpenMode.None;
        private float _clickTime;
        private bool _visible;
        private string _clickId;
        
        private void Awake()
        {
            _display = GetComponent<DisplayGroup>();
        }

        private void OnDisable()
        {
            // Hides the menu and forgets the open input so a later enable starts closed.
            _display.Hide();
            _open = OpenMode.None;
        }

        private IEnumerator Start()
        {
            while (!PhotonNetwork.InRoom)
            {
                yield return null;
            }
            // Ownership is read only after joining a room; for a controller this client does not
            // own, the component destroys itself.
            if(!Controller.IsOwner)
                Destroy(this);
        }

        public RadialMenuItem AddItem(RadialMenuItemInfo info)
        {
            var itemCount = _instances.Count + 1;

            // Every item is resized on each add. For example, a fourth item gives 0.25 fill and 90
            // degrees each, with centres at 45, 135, 225 and 315.
            var anglePerPartInNormalized = 1.0f / itemCount;
            var anglePerPartInGrad = anglePerPartInNormalized * 360;

            // Icons sit halfway between the borders; the defaults 0.1 and 0.3 give 0.2.
            var middleDistance = (InnerBorderDistance  + OuterBorderDistance) / 2;
            
            var clone = (RectTransform)Instantiate(ItemPrefab.gameObject).transform;
            AddToContainer(clone);
            var instanceComponent = clone.GetComponent<RadialMenuItem>();
            _instances.Add(instanceComponent);
            instanceComponent.Setup(info);
            for(int i = 0; i < _instances.Count; i++)
            {
                _instances[i].CalculatePosition(ImageFillOrigin, anglePerPartInNormalized,
                    i * anglePerPartInGrad + anglePerPartInGrad * 0.5f, middleDistance);
            }

            return instanceComponent;
        }

        private void Update()
        {
            if(CanOpen != null && !CanOpen.Invoke()) return;
            
            // Trackpad is checked first, so if both buttons go down in the same frame the trackpad
            // opens the menu.
            UpdateState(OpenMode.Trackpad, ButtonId.Trackpad, VectorAxisId.Trackpad);
            UpdateState(OpenMode.Thumbstick, ButtonId.Thumbstick, VectorAxisId.Thumbstick);
        }

        private void UpdateState(OpenMode mode, ButtonId clickId, VectorAxisId axisId)
        {
            var click = Controller.GetButton(clickId);
            var axis = Controller.GetVectorAxis(axisId);

            if (click.Down && _open == OpenMode.None)
            {
                _open = mode;
                _lastValidItem = null;

                // Cancels a show still waiting from an earlier press.
                StopAllCoroutines(); // possible bug if multiple ways to open
                StartCoroutine(ShowMenuRoutine(clickId));
                return;
            }

            if (_open == mode)
            {
                var touch = axis.Value;
                bool valueInside = false;
                foreach (var item in _instances)
                {
                    var minTouchValue = .6f;
                    // Touches shorter than 0.6 count as no choice. If several items match, the
                    // last one in the list wins.
                    var valid = touch.magnitude >= minTouchValue && item.VerifyIsInside(touch);
                    item.SetSelected(valid);
                    if (valid)
                    {
                        valueInside = true;
                        
                        TooltipText.SetLocalizedText(item.Info.Name);

                        _lastValidItem = item;
                    }
                }

                if (!valueInside)
                {
                    _lastValidItem = null;
                    TooltipText.SetLocalizedText(DefaultTooltip);
                }

                // Release confirms even if the menu was never shown. A tap shorter than
                // MIN_CLICK_TIME_TO_SHOW still selects the item pointed at.
                if (click.Up)
                {
                    if (_lastValidItem != null)
                    {
                        _lastValidItem.SelectedEvent();
                        OnItemSelected?.Invoke(_lastValidItem.Info.Id);
                    }
                    else
                    {
                        OnNoneSelected?.Invoke();
                    }

                    _open = OpenMode.None;
                    _display.Hide();
                }
            }
        }

        private IEnumerator ShowMenuRoutine(ButtonId button)
        {
            yield return new WaitForSeconds(MIN_CLICK_TIME_TO_SHOW);
            
            // Shows only if the button still reads as pressed after the delay.
            if(Controller.GetButton(button))
                _display.Show();
        }

        
        private void AddToContainer(RectTransform contentTransform)
        {
            // Parents without keeping world position, stretches the anchors over Container, and
            // resets rotation and scale so every slice shares the container's centre.
            contentTransform.SetParent(Container, false);
            contentTransform.anchorMax = Vector2.one;
            contentTransform.anchorMin = Vector2.zero;
            contentTransform.pivot = Vector2.one * 0.5f;
            contentTransform.sizeDelta = Vector2.one;
            contentTransform.localRotation = Quaternion.identity;
            contentTransform.localScale = Vector3.one;
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.red;
            // Red marks the outer radius, green the inner, and the blue sphere the icon ring
            // midway between them, all scaled by the object's x scale.
            var outterPos = Container.position + Container.right * OuterBorderDistance * transform.lossyScale.x;
            Gizmos.DrawLine(Container.position, outterPos);
            Gizmos.color = Color.green;
            var innerPos = Container.position + Container.right * InnerBorderDistance * transform.lossyScale.x;
            Gizmos.DrawLine(Container.position, innerPos);

            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere((outterPos + innerPos) / 2, Vector3.Distance(outterPos, innerPos) / 4f);
        }
    }
}
