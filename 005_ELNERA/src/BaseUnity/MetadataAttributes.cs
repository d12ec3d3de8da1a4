using System;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// Marks a field or property for serialization.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class SerializePropertyAttribute : Attribute
    {
    }

    /// <summary>
    /// Ignores writing to metadata files.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class IgnoreFieldAttribute : Attribute
    {
    }
}
