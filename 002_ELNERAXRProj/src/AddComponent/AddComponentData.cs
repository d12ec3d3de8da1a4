using System;

namespace ELNERA.XRProj.AddComponent
{
    /// <summary>
    /// One entry of the add-component list: a component type the selection may get.
    /// </summary>
    public class AddComponentData
    {
        public string ComponentName;
        public Type ComponentType;
        public bool isAvailable;
    }
}
