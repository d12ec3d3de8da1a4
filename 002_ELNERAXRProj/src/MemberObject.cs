/*
 * Declares delegate signatures for working with members. They read or write a member on an
 * instance, supply a list of values, test an inspector condition against an instance, and react to
 * a changed MemberProperty. The file also declares interfaces for a source of searchable
 * components and for a gizmo that is drawn and hit-tested per camera.
 */
using JetBrains.Annotations;

namespace ELNERA.XRProj
{
    public delegate object MemberGetter(object instance);
    public delegate void MemberSetter(object instance, object value);
    public delegate object[] ValuesGetter();
    public delegate bool InspectorConditionDelegate(object instance);
    public delegate void OnPropertyChangedDelegate(MemberProperty property);

    public interface ISearchDataSource {
        public System.Collections.Generic.IEnumerable<UnityEngine.Component> GetItems();
    }

    public interface IXRGizmo
    {
        void Draw(UnityEngine.Camera cam);
        bool HitTest(UnityEngine.Vector2 screenPoint, UnityEngine.Camera cam, out UnityEngine.Vector3 hitPoint);
        UnityEngine.Color Color { get; set; }
        int Mode { get; }
    }
}
