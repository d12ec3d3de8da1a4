/*
 * Returns the component's serialization id, or null when none can be obtained.
 */
using ELNERA.XRProjBase;

namespace ELNERA.XRSerializer
{
    public static class IXRComponentExtensions
    {
        public static string GetSerializationId(this IXRComponent component)
        {
            component.TryGetSerializationId(out var id);
            return id;
        }
    }
}
