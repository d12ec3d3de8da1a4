using UnityEngine;

namespace ELNERA.XRProj
{
    /// <summary>
    /// One change of a colour palette: the index affected, what was done, the colour, and for a
    /// replacement the colour it replaced.
    /// </summary>
    public struct ChangeArg
    {
        public int Index;
        public Operation Operation;
        public Color Color;
        public Color OldColor;
    }
}
