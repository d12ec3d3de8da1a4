/*
 * Records, as given, the component types a class depends on; one per class, inherited by
 * subclasses.
 */
using System;

namespace ELNERA.XRProjBase
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class XRAddComponentMenuAttribute : Attribute
    {
        public readonly Type[] Dependences;

        public XRAddComponentMenuAttribute(params Type[] dependences)
        {
            Dependences = dependences;
        }
    }
}
