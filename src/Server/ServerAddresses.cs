/*
 * Lists this machine's IP addresses for choosing where the server listens, as a sorted map from
 * display text to address text. Refresh resolves "localhost", labelling each result "localhost
 * (address)", then resolves the host name and lists those addresses bare. V4 and V6 choose which
 * address families are kept. ContainsAddress checks a stored address against the list.
 */
using Vitesse.Competition;
using Vitesse.Lib;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Linq;
using System.Collections;

namespace Vitesse.Server
{
    class ServerAddresses
    {
        public ServerAddresses(bool v4 = true, bool v6 = false)
        {
            V4 = v4;
            V6 = v6;
            Refresh();
        }

        public bool V4 { get; set; }
        public bool V6 { get; set; }

        /// <summary>
        /// The comparer puts localhost entries first and orders the rest by string comparison.
        /// </summary>
        public SortedDictionary<string, string> Addresses { get; private set; } = new SortedDictionary<string, string>(new ServerAddressComparer());

        public void Refresh()
        {
            Addresses.Clear();
            GetAddresses("localhost", "localhost");
            GetAddresses(Dns.GetHostName());
        }

        private void GetAddresses(string hostname, string descr = null)
        {
            string currentEntry;
            bool hasDescr = !string.IsNullOrWhiteSpace(descr);

            foreach (IPAddress addr in Dns.GetHostEntry(hostname).AddressList.OrderBy(addr => addr.AddressFamily).ThenBy(addr => addr.ToString()))
            {
                if (addr.AddressFamily == AddressFamily.InterNetwork && V4 || addr.AddressFamily == AddressFamily.InterNetworkV6 && V6)
                {
                    if (hasDescr)
                    {
                        currentEntry = descr + " (" + addr.ToString() + ")";
                    }
                    else
                    {
                        currentEntry = addr.ToString();
                    }
                    // Add throws if the same display text turns up twice.
                    Addresses.Add(currentEntry, addr.ToString());
                }
            }
        }

        public string ContainsAddress(string target)
        {
            // Matches on the address value, not the display key, and returns the address itself or
            // null.
            IEnumerable<string> matches = Addresses.Values.Where(addr => addr.Equals(target));
            if (matches.Count() > 0)
            {
                return matches.First();
            }
            return null;
        }
    }

    class ServerAddressComparer : IComparer<string>, IComparer
    {
        public int Compare(string a, string b)
        {
            // For example, "localhost (::1)" sorts before any bare address, whatever its
            // characters.
            bool aStartsL = a.StartsWith("localhost");
            bool bStartsL = b.StartsWith("localhost");

            if (aStartsL && !bStartsL)
            {
                return -1;
            }
            if (bStartsL && !aStartsL)
            {
                return 1;
            }

            return a.CompareTo(b);
        }

        public int Compare(object a, object b)
        {
            if (a is string && b is string)
            {
                return Compare((string)a, (string)b);
            }
            // Any non-string argument compares as equal.
            return 0;
        }
    }
}
