using System;
using UnityEngine;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Shows the sprite a member holds; OnUpdate asks the drawer to read it again.
    /// </summary>
    public class ImageProperty : GenericProperty<Sprite>
    {
        public event Action OnUpdate;

        public ImageProperty(string name, MemberGetter get, MemberSetter set) : base(name, get, set)
        {
        }

        public Sprite GetImage(object instance) => (Sprite) Get(instance);
    }
}
