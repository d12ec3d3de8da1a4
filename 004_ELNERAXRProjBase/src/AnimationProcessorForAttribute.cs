/*
 * Attribute carrying a single Type, set only through its constructor and readable afterwards.
 */
using System;

namespace ELNERA.XRProjBase
{
    public class AnimationProcessorForAttribute : Attribute
    {
        public Type Type { get; private set; }
        public AnimationProcessorForAttribute(Type type)
        {
            Type = type;
        }
    }
}
