// Stand-in only (no Unity counterpart): the host map shared by the two HTTP replacements, Unity's
// UnityWebRequest and BestHTTP's HTTPRequest. A request to a host that the map names goes to the
// address the map gives (the stand-in server on 127.0.0.1), keeping its path and query, so that the
// addresses written in the game's code reach this machine. Other hosts are asked as usual.
using System;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
    public static class HostMap
    {
        static readonly object _lock = new object();
        static readonly Dictionary<string, string> _map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Connect timeout used for hosts the map does not name, so that they fail fast without a network.</summary>
        public static TimeSpan UnmappedConnectTimeout = TimeSpan.FromSeconds(2);

        /// <summary>Sends every request for <paramref name="host"/> to <paramref name="baseAddress"/> (e.g. "http://127.0.0.1:5000/").</summary>
        public static void Set(string host, string baseAddress)
        {
            if (string.IsNullOrEmpty(host)) throw new ArgumentException("host");
            if (baseAddress == null) throw new ArgumentNullException(nameof(baseAddress));
            new Uri(baseAddress, UriKind.Absolute);
            lock (_lock) _map[host] = baseAddress;
        }

        internal static bool TryResolve(Uri u, out Uri target)
        {
            target = u;
            if (u == null || !u.IsAbsoluteUri || string.IsNullOrEmpty(u.Host)) return false;
            string baseAddress;
            lock (_lock)
            {
                if (!_map.TryGetValue(u.Host, out baseAddress)) return false;
            }
            target = new Uri(baseAddress.TrimEnd('/') + u.PathAndQuery);
            return true;
        }
    }
}
