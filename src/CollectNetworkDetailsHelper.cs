/*
 * Lists the machine's network interfaces and keeps only the Wi-Fi and Ethernet ones. For each kept
 * interface it returns one NetworkAdapterDetails holding its description, a colon-separated MAC,
 * its first IPv4 address and its first non-link-local IPv6 address. InsertCharactersEvery does the
 * MAC formatting and can also be called on its own.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace PolicyExecutor
{
    public class CollectNetworkDetailsHelper
    {
        public class NetworkAdapterDetails
        {
            public string Adapter { get; set; }
            public string MacAddress { get; set; }
            public string IPv4Address { get; set; }
            public string IPv6Address { get; set; }
        }

        public static IList<NetworkAdapterDetails> CollectDetails()
        {
            IList<NetworkAdapterDetails> adapters = new List<NetworkAdapterDetails>();

            NetworkAdapterDetails adapterInfo;
            foreach (var adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Interfaces of any other type, such as loopback or tunnel, are skipped entirely.
                if (adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ||
                    adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                {
                    adapterInfo = new NetworkAdapterDetails
                    {
                        MacAddress = InsertCharactersEvery(adapter.GetPhysicalAddress().ToString(), ":", 2, false),
                        Adapter = adapter.Description
                    };

                    // IPv6Address
                    var ipv6 = adapter.GetIPProperties().UnicastAddresses.Where(a => a.Address.IsIPv6LinkLocal == false &&
                                                        a.Address.AddressFamily == AddressFamily.InterNetworkV6);
                    // Takes the first match in the order UnicastAddresses lists them; an adapter
                    // with no such address is still added, with IPv6Address left null, and IPv4
                    // below behaves the same way.
                    UnicastIPAddressInformation ipv6Information = ipv6.FirstOrDefault<UnicastIPAddressInformation>();
                    if (ipv6Information != null)
                        adapterInfo.IPv6Address = ipv6Information.Address.ToString();

                    // IPv4Address
                    var ipv4 = adapter.GetIPProperties().UnicastAddresses.Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
                    UnicastIPAddressInformation ipv4Information = ipv4.FirstOrDefault<UnicastIPAddressInformation>();
                    if (ipv4Information != null)
                        adapterInfo.IPv4Address = ipv4Information.Address.ToString();

                    // Add details
                    adapters.Add(adapterInfo);
                }
            }
            return adapters;
        }

        public static string InsertCharactersEvery(string origionalString, string toInsert, int everyX, bool allowInsertAtEnd)
        {
            // Puts each run of everyX characters in a group and appends toInsert after it, so
            // "001A2B3C4D5E" with ":" and 2 becomes "00:1A:2B:3C:4D:5E:".
            string result = Regex.Replace(origionalString, string.Format("(.{{{0}}})", everyX.ToString()), string.Format("$1{0}", toInsert));
            // The trailing separator added by the replace is removed unless the caller allows it
            // or the input already ended with it, giving "00:1A:2B:3C:4D:5E"; an odd-length input
            // such as "ABC" becomes "AB:C" and needs no removal.
            if (allowInsertAtEnd == false && origionalString.EndsWith(toInsert) == false && result.EndsWith(toInsert))
            {
                result = result.Remove(result.Length - toInsert.Length, toInsert.Length);
            }
            return result;
        }

    }
}
