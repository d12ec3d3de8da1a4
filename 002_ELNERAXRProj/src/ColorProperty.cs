/*
 * Exposes a Color member to the inspector through the shared getter and setter plumbing of
 * GenericProperty.
 */
using UnityEngine;

namespace ELNERA.XRProj
{
    public class ColorProperty : GenericProperty<Color>
    {
        public ColorProperty(string name, MemberGetter @get, MemberSetter @set) : base(name, @get, @set)
        {
        }
    }
}
