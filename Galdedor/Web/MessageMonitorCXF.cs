#region REFERENCES

using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

#endregion

namespace Galdedor.Web
{
    /// <summary>
    /// Who and where the panic button runs: the user, the domains and the machine's addresses.
    /// </summary>
    public class MessageMonitorCXF
    {
        #region properties

        public string Username { get; set; }

        public string UserDomain { get; set; }

        /// <summary>
        /// The domain of this machine, as its network settings give it; empty for none.
        /// </summary>
        public string ComputerDomain { get; set; } = IPGlobalProperties.GetIPGlobalProperties().DomainName;

        /// <summary>
        /// When true, a USB button that is lost is reported to the user.
        /// </summary>
        public bool IsUSBButtonReportErrors { get; set; }

        #endregion

        #region addresses

        /// <summary>
        /// The addresses of the network interfaces that are up, leaving out loopback, separated
        /// by commas, with only the address families asked for.
        /// </summary>
        public static string GetIpAddressesString(bool ipv6, bool ipv4)
        {
            List<IPAddress> addresses = new List<IPAddress>();
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.OperationalStatus == OperationalStatus.Up && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                {
                    addresses.AddRange(nic.GetIPProperties().UnicastAddresses.Select(unicast => unicast.Address));
                }
            }
            return JoinAddresses(addresses, ipv6, ipv4);
        }

        /// <summary>
        /// The addresses that DNS gives for this machine's host name, separated by commas, with
        /// only the address families asked for.
        /// </summary>
        public static string GetIpAddressesStringUsingDns(bool ipv6, bool ipv4)
        {
            return JoinAddresses(Dns.GetHostAddresses(Dns.GetHostName()), ipv6, ipv4);
        }

        private static string JoinAddresses(IEnumerable<IPAddress> addresses, bool ipv6, bool ipv4)
        {
            return string.Join(",", addresses
                .Where(address => (ipv6 && address.AddressFamily == AddressFamily.InterNetworkV6) || (ipv4 && address.AddressFamily == AddressFamily.InterNetwork))
                .Select(address => address.ToString()));
        }

        #endregion
    }
}
