/*
 * Forwards UI drop events received on this object to the IDropHandler on another object, so a drop
 * zone can hand off its handling.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ELNERA.XRProj
{
    public class DropHandlerProxy : MonoBehaviour, IDropHandler
    {
        private static Boolean IsValidTarget(GameObject gameObject)
        {
            return gameObject.GetComponent<IDropHandler>() != null;
        }

        [SerializeField] private GameObject m_forwardTarget;
        
        public IDropHandler Target { get; private set; }

        private void Awake()
        {
            // Resolved once, so m_forwardTarget must be set and must carry an IDropHandler before
            // Awake.
            Target = m_forwardTarget.GetComponent<IDropHandler>();
        }

        public void OnDrop(PointerEventData eventData)
        {
            Target.OnDrop(eventData);
        }
    }
}
