// Stand-in for Photon.Pun.PhotonStream and IPunObservable: the values that a view's observed
// components write, in order, when the room serializes the owner's views, and read back in the
// same order on the other clients.
using System.Collections.Generic;

namespace Photon.Pun
{
    public interface IPunObservable
    {
        void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
    }

    public class PhotonStream
    {
        private readonly List<object> _data;
        private int _next;

        /// <summary>A writing stream starts empty; a reading one holds the values received.</summary>
        public PhotonStream(bool write, object[] incomingData)
        {
            IsWriting = write;
            _data = new List<object>(incomingData ?? new object[0]);
        }

        public bool IsWriting { get; }
        public bool IsReading => !IsWriting;
        public int Count => _data.Count;

        public void SendNext(object obj) { if (IsWriting) _data.Add(obj); }

        public object ReceiveNext() => IsReading && _next < _data.Count ? _data[_next++] : null;

        public object[] ToArray() => _data.ToArray();
    }
}
