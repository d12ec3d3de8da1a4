/*
 * An editor view whose Id is a serialized string, filled from the GameObject's name on Reset.
 */
using UnityEngine;

namespace ELNERA.XRProj
{
    public class SimpleEditorView : EditorView
    {
        [SerializeField] private string _id;

        public override string Id => _id;

        private void Reset()
        {
            _id = this.name;
        }
    }
}
