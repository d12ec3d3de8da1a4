// Stand-in for ExitGames.Client.Photon.PhotonPeer's custom type registry. The local room passes RPC
// arguments as objects and never serializes, so registered types are only kept, by type and code.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public delegate short SerializeStreamMethod(StreamBuffer outStream, object customObject);
    public delegate object DeserializeStreamMethod(StreamBuffer inStream, short length);

    public partial class PhotonPeer
    {
        private static readonly Dictionary<Type, byte> Codes = new Dictionary<Type, byte>();

        /// <summary>False when the type or the code is already registered.</summary>
        public static bool RegisterType(Type customType, byte code, SerializeStreamMethod serializeMethod, DeserializeStreamMethod constructor)
        {
            if (Codes.ContainsKey(customType) || Codes.ContainsValue(code)) return false;
            Codes[customType] = code;
            return true;
        }
    }
}
