// Stand-in for Photon's enums that the project names (RPC targets, ownership, synchronization,
// disconnect causes).
namespace Photon.Pun
{
    public enum RpcTarget { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }
    public enum OwnershipOption { Fixed, Takeover, Request }
    public enum ViewSynchronization { Off, ReliableDeltaCompressed, Unreliable, UnreliableOnChange }
}

namespace Photon.Realtime
{
    public enum DisconnectCause
    {
        None, ExceptionOnConnect, DnsExceptionOnConnect, ServerAddressInvalid, Exception, ServerTimeout,
        ClientTimeout, DisconnectByServerLogic, DisconnectByServerReasonUnknown, InvalidAuthentication,
        CustomAuthenticationFailed, AuthenticationTicketExpired, MaxCcuReached, InvalidRegion,
        OperationNotAllowedInCurrentState, DisconnectByClientLogic, DisconnectByOperationLimit, DisconnectByDisconnectMessage
    }
}
