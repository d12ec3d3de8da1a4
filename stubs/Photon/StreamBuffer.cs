// Stand-in for ExitGames.Client.Photon.StreamBuffer: a growable byte stream that custom type
// serializers write to and read from.
using System.IO;

namespace ExitGames.Client.Photon
{
    public partial class StreamBuffer : MemoryStream
    {
        public StreamBuffer() { }
        public StreamBuffer(byte[] buffer) : base(buffer) { }
    }
}
