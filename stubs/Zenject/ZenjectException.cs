// Stand-in for Zenject's ZenjectException: thrown when a binding is missing, ambiguous or circular.
using System;

namespace Zenject
{
    public partial class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message) { }
    }
}
