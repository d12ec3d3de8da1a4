/*
 * When run, sets a snap point's IsEnabled to the serialized flag; _enable defaults to false, so an
 * unset block disables it.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace ELNERA.BaseVR
{
    [AddComponentMenu("ELNERA/CodeBlock/Interaction/EnableSnapPointBlock")]
    public class EnableSnapPointBlock : SyncCodeBlock
    {
        [SerializeField] private BaseSnapPoint _snap;
        [SerializeField] private bool _enable;

        protected override void Execute()
        {
            _snap.IsEnabled = _enable;
        }
    }
}
