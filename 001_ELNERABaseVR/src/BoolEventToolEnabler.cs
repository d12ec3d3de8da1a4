/*
 * Enables the tool when every condition in EnableConditions becomes true and disables it when that
 * stops, calling the manager only on changes. _matchAll starts false, so a true first frame
 * enables the tool.
 */
using ELNERA.BaseUnity;
using UnityEngine;
using UnityEngine.Events;

namespace ELNERA.BaseVR
{
    public class BoolEventToolEnabler : ToolEnabler
    {
        public BoolEvent EnableConditions;
        private bool _matchAll;

        private void Update()
        {
            bool newMatch = EnableConditions.All();
            if (!newMatch && _matchAll)
            {
                Disable();
            }
            else if (newMatch && !_matchAll)
            {
                Enable();
            }

            _matchAll = newMatch;
        }
    }
}
