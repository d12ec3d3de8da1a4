using System.Linq;
using System.Net.NetworkInformation;

namespace ELNERA.BaseNetworking
{
    public static class NetworkUtils
    {
        /// <summary>
        /// The physical addresses of this machine's network interfaces, as hex digits; interfaces
        /// without one are left out.
        /// </summary>
        public static string[] GetMacAddressList()
        {
            return NetworkInterface
                .GetAllNetworkInterfaces()
                .Select(networkInterface => networkInterface.GetPhysicalAddress().ToString())
                .Where(addressString => !string.IsNullOrEmpty(addressString))
                .ToArray();
        }
    }
}
