/*
 * Attribute carrying a single Type, stored at construction and exposed read-only through
 * ProjectType.
 */
using System;

namespace ELNERA.XRProjBase
{
    public class LoadProjectAttribute : Attribute
    {
        public Type ProjectType { get; }

        public LoadProjectAttribute(Type projectType)
        {
            ProjectType = projectType;
        }
    }
}
