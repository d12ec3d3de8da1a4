/*
 * Moves this object to a chosen position among its siblings during one selected lifecycle event:
 * Awake, Start or OnEnable. Helper methods describe and check the chosen index.
 */
using UnityEngine;

namespace ELNERA.XRProj
{
    public class AdjustSiblingIndex : MonoBehaviour
    {
        public int targetIndex = 0;
        public At executeAt;


        private void Awake()
        {
            TryRun(At.Awake);
        }
        
        private void Start()
        {
            TryRun(At.Start);
        }
        
        private void OnEnable()
        {
            TryRun(At.OnEnable);
        }

        private void TryRun(At caller)
        {
            if (caller == executeAt)
            {
                Run();
            }
        }

        private void Run()
        {
            transform.SetSiblingIndex(targetIndex);
        }

        /// <summary>
        /// Index 0 reads as first and childCount as last. Any other index names the sibling at
        /// targetIndex - 1; for example, targetIndex 2 names child 1. Requires a parent and an
        /// index within the range that Validate accepts.
        /// </summary>
        private string GetInfoBoxMessage()
        {
            if (targetIndex == 0)
            {
                return $"First at {executeAt}";
            }
            
            if (targetIndex == transform.parent.childCount)
            {
                return $"Last at {executeAt}";
            }

            var targetSiblingName = transform.parent.GetChild(targetIndex - 1).name;
            return $"After \"{targetSiblingName}\" at {executeAt}";
        }

        private bool Validate()
        {
            // Accepts any index from 0 through childCount inclusive.
            return (transform.parent != null)
                    && targetIndex >= 0
                    && targetIndex <= transform.parent.childCount;
        }
        
        public enum At { Awake, Start, OnEnable }
    }
}
