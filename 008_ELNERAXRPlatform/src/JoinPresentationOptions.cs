/*
 * Carries the mode, room name, code and privacy flag that lobby panels hand to join handlers.
 * Offline is a preset with no room code.
 */
namespace ELNERA.XRPlatform
{
    public struct JoinPresentationOptions
    {
        public string RoomName { get; set; }
        public string RoomCode { get; set; }
        public bool PrivateRoom { get; set; }
        public JoinPresentationMode Mode { get; set; }

        public static readonly JoinPresentationOptions Offline = new JoinPresentationOptions
        {
            RoomName = "Offline",
            Mode = JoinPresentationMode.Offline,
        };
        
    }
}
