/*
 * Serializable pairing of an index with a list of code blocks; the shown code exposes neither
 * field.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.BaseVR
{
    [System.Serializable]
    public class IndexedCodeBlockGroup
    {
        [SerializeField] private int _index;
        [SerializeField] private List<CodeBlock> _actions = new List<CodeBlock>();
    }
}
