// Replacement for BestHTTP's BestHTTP.HTTPManager: the global defaults the game's code sets. New
// requests take ConnectTimeout, RequestTimeout and KeepAliveDefaultValue from here; the SSL and
// idle-time settings are kept and have no further effect on System.Net.Http.
using System;

namespace BestHTTP
{
    public static class HTTPManager
    {
        public static bool UseAlternateSSLDefaultValue { get; set; } = true;
        public static TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);
        public static TimeSpan RequestTimeout { get; set; } = TimeSpan.FromSeconds(60);
        public static TimeSpan MaxConnectionIdleTime { get; set; } = TimeSpan.FromSeconds(20);
        public static bool KeepAliveDefaultValue { get; set; } = true;
    }
}
