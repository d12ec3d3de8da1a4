/*
 * Base drawers for component inspectors: targets come from Component as an object array, and the
 * generic form exposes the first one as T.
 */
namespace ELNERA.XRProj
{
    public abstract class ObjectInspector : ComponentDrawer
    {
        public virtual bool SupportMultiple => false;
        protected object[] Components => (object[]) Component;
        protected bool HasMultipleTargets => Components.Length > 1;
    }
    
    public abstract class ObjectInspector<T> : ObjectInspector where T : UnityEngine.Component
    {
        public override System.Type ComponentType => typeof(T);
        
        public T FirstTarget => (T)Components[0];
    }
}
