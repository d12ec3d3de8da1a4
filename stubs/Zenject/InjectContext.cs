// Stand-in for Zenject's InjectContext: what is being resolved, for whom, handed to FromMethod callbacks.
using System;

namespace Zenject
{
    public partial class InjectContext
    {
        public DiContainer Container { get; }
        public Type MemberType { get; }
        public object Identifier { get; }
        public bool Optional { get; }
        public object ObjectInstance { get; internal set; }

        public InjectContext(DiContainer container, Type memberType, object identifier = null, bool optional = false)
        {
            Container = container;
            MemberType = memberType;
            Identifier = identifier;
            Optional = optional;
        }
    }
}
