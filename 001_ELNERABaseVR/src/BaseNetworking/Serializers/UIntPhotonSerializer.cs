/*
 * Registers uint with Photon as a custom type under code 'U'. Serialize writes the value's four
 * bytes most significant first, and Deserialize turns them back into a uint.
 */
using System;
using ExitGames.Client.Photon;

namespace ELNERA.BaseNetworking.Serializers
{
    /// <summary>Lets RPCs carry a uint (Photon has no unsigned int): four bytes, big-endian, under code 'U'.</summary>
    public static class UIntPhotonSerializer
    {
        public const byte Code = (byte)'U';

        public static bool Register() => PhotonPeer.RegisterType(typeof(uint), Code, Serialize, Deserialize);

        public static short Serialize(StreamBuffer outStream, object value)
        {
            var bytes = BitConverter.GetBytes((uint)value);
            // For 258, GetBytes on a little-endian machine gives 02 01 00 00, which reversing
            // turns into 00 00 01 02.
            if (BitConverter.IsLittleEndian) Array.Reverse(bytes);
            outStream.Write(bytes, 0, 4);
            return 4;
        }

        public static object Deserialize(StreamBuffer inStream, short length)
        {
            var bytes = new byte[4];
            inStream.ReadExactly(bytes, 0, 4);
            // This undoes the sender's reversal so that ToUInt32 reads the bytes in the machine's
            // own order.
            if (BitConverter.IsLittleEndian) Array.Reverse(bytes);
            return BitConverter.ToUInt32(bytes, 0);
        }
    }
}
