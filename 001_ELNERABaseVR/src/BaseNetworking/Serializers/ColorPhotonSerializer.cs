/*
 * Registers Color with Photon as a custom type under code 'C'. Serialize writes r, g, b, a as four
 * 4-byte floats, most significant byte first. Deserialize reads them back in the same order.
 */
using System;
using ExitGames.Client.Photon;
using UnityEngine;

namespace ELNERA.BaseNetworking.Serializers
{
    /// <summary>Lets RPCs carry a Color: r, g, b, a as four big-endian floats, under code 'C'.</summary>
    public static class ColorPhotonSerializer
    {
        public const byte Code = (byte)'C';

        public static bool Register() => PhotonPeer.RegisterType(typeof(Color), Code, Serialize, Deserialize);

        public static short Serialize(StreamBuffer outStream, object value)
        {
            var color = (Color)value;
            foreach (var channel in new[] { color.r, color.g, color.b, color.a })
            {
                var bytes = BitConverter.GetBytes(channel);
                // BitConverter uses the machine's byte order, so reversing on little-endian
                // machines gives every client the same big-endian layout whatever its hardware.
                if (BitConverter.IsLittleEndian) Array.Reverse(bytes);
                outStream.Write(bytes, 0, 4);
            }
            // The returned count is the bytes written: 4 channels × 4 bytes = 16.
            return 16;
        }

        public static object Deserialize(StreamBuffer inStream, short length)
        {
            var channels = new float[4];
            var bytes = new byte[4];
            for (var i = 0; i < 4; i++)
            {
                inStream.ReadExactly(bytes, 0, 4);
                if (BitConverter.IsLittleEndian) Array.Reverse(bytes);
                channels[i] = BitConverter.ToSingle(bytes, 0);
            }
            return new Color(channels[0], channels[1], channels[2], channels[3]);
        }
    }
}
