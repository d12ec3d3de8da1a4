/*
 * Creates the matching MediaObject subclass for a MediaAsset by looking up the asset's runtime
 * type in a map built once from every loaded assembly.
 */
using System.Collections.Generic;
using System.Linq;
using ELNERA.BaseUnity;

namespace ELNERA.XRProjBase
{
    public static class MediaObjectUtils
    {
        private static Dictionary<System.Type, System.Type> TypeMap { get; }

        static MediaObjectUtils()
        {
            var allTypes = System.AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes());

            // Keys are the first generic argument of each concrete subclass's base type; for
            // example, AudioAsset maps to AudioMediaObject. Duplicate keys make ToDictionary
            // throw.
            TypeMap = allTypes
                .Where(t => !t.IsAbstract)
                .Where(t => typeof(MediaObject).IsAssignableFrom(t))
                .ToDictionary(type => type.BaseType.GenericTypeArguments[0], type => type);
        }

        public static MediaObject Create(MediaAsset media)
        {
            // Throws KeyNotFoundException when no subclass handles the asset's exact type.
            var type = TypeMap[media.GetType()];
            var go = XRNode.New(type, media.Name);
            var component = (MediaObject) go;
            component.Asset = media;
            return component;
        }
    }
}
