/*
 * Tags a context-menu provider with a target component type and a sort order; repeating the
 * attribute lets one provider serve several types.
 */
using System;

namespace ELNERA.XRProj
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class HierarchyContextMenuTargetAttribute : Attribute
    {
        public Type TargetComponent { get; }
        public int Order { get; }

        public HierarchyContextMenuTargetAttribute(Type targetComponent, int order = 0)
        {
            TargetComponent = targetComponent;
            Order = order;
        }
    }
}
