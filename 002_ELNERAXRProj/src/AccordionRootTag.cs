/*
 * Forces an immediate layout rebuild of this object's RectTransform, looking the component up once
 * and caching it for later calls.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRProj
{
    public class AccordionRootTag : MonoBehaviour
    {
        private RectTransform _rectTransform;

        public void Redraw()
        {
            if (_rectTransform ||
                TryGetComponent(out _rectTransform))
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(_rectTransform);
            }
        }
    }
}
