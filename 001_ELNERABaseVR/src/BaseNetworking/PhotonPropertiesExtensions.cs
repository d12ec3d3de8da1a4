using ExitGames.Client.Photon;
using Photon.Realtime;

namespace ELNERA.BaseNetworking
{
    /// <summary>Typed reads and writes of rooms' and players' custom properties.</summary>
    public static class PhotonPropertiesExtensions
    {
        /// <summary>The property's value, or the type's default when it is missing or of another type.</summary>
        public static T GetProperty<T>(this RoomInfo room, string key) => Read<T>(room.CustomProperties, key);

        public static T GetProperty<T>(this Player player, string key) => Read<T>(player.CustomProperties, key);

        public static void SetProperty(this Player player, string key, object value)
        {
            player.SetCustomProperties(new Hashtable { [key] = value });
        }

        private static T Read<T>(Hashtable properties, string key)
        {
            return properties[key] is T value ? value : default;
        }
    }
}
