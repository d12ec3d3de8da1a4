// Stand-in for Photon PUN's [PunRPC]: marks the methods that PhotonView.RPC may call by name.
using System;

namespace Photon.Pun
{
    [AttributeUsage(AttributeTargets.Method)]
    public class PunRPC : Attribute
    {
    }
}
