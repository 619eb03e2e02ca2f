/*
 * Decides whether a request's Origin header is permitted by an allow setting and, if so, emits
 * Access-Control-Allow-* headers through a caller-supplied callback.
 * CreateAccessControlAllowOriginHeaders checks each entry of the split allow list with
 * OriginAllowed. OriginAllowed uses TryParseOrigin to split both values into scheme, host and
 * port, and uses HostMatches for the host. Debug output depends on the EC_ACAO_DEBUG environment
 * variable.
 */
using System;
using System.Linq;
using System.Security.Policy;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
using System.ServiceModel;
using System.Text.RegularExpressions;

namespace Lorsalia.Utilities.Generic
{
    public static class AccessControlAllowOriginUtils
    {
        /// <summary>
        /// Expression-bodied, so the environment variable is read again on every access.
        /// </summary>
        public static bool DebugAccessControlAllowOrigin => EnvironmentVariableUtils.GetSystemEnvironmentVariable("EC_ACAO_DEBUG", false, true);

        public static void DebugMessage(string message)
        {
            Debugging.DebugMessagePrefix(DebugAccessControlAllowOrigin, "ACAO: ", message);
        }

        #region Normal methods
        /// <summary>
        /// Return false if blocked
        /// </summary>
        public static bool CreateAccessControlAllowOriginHeaders(string origin, string allowed, string secFetchSite, bool isPreflight, Action<string, string> addHeaders)
        {
            // A null or empty origin passes without any headers being added.
            if (string.IsNullOrEmpty(origin))
                return true;

            if (allowed == "*" || secFetchSite == "same-origin" || secFetchSite == "none" || allowed.CslSplit().Any(allow => OriginAllowed(origin, allow)))
            {
                // A literal "*" setting is echoed as "*". Every other passing case reflects the
                // request's own origin.
                if (allowed == "*")
                    addHeaders("Access-Control-Allow-Origin", "*");
                else
                {
                    //using the actual origin header value allows the browser to keep a session over CORS over a typical HTTP connection
                    addHeaders("Access-Control-Allow-Origin", origin);
                }

                addHeaders("Access-Control-Allow-Headers", "*");
                addHeaders("Access-Control-Allow-Methods", "*");
                return true;
            }
            return false;
        }

        static Regex s_OriginPattern = new Regex(@"^((https?)://)?([^:/]+)(:(\d+))?$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        public static bool TryParseOrigin(string ori, out string proto, out string host, out string port)
        {
            var match = s_OriginPattern.Match(ori ?? "");
            if (match.Success)
            {
                // Values are lowercased so later comparisons ignore case. OriginAllowed treats a
                // null allow scheme or port as matching any.
                proto = match.Groups[2].Value.ToLower().EmptyAsNull();
                host = match.Groups[3].Value.ToLower();
                port = match.Groups[5].Value.ToLower().EmptyAsNull();
                return true;
            }
            proto = host = port = null;
            return false;
        }

        public static bool OriginAllowed(string origin, string allow)
        {
            if (TryParseOrigin(origin, out string origProto, out string origHost, out string origPort) && TryParseOrigin(allow, out string allowProto, out string allowHost, out string allowPort))
            {
                if ((allowProto == null || allowProto == origProto) && (allowPort == null || allowPort == origPort))
                {
                    return HostMatches(allowHost, origHost);
                }

                return false;
            }

            // Reached when either value fails to parse.
            return string.Equals(origin, allow, StringComparison.OrdinalIgnoreCase); //wasn't understandable: only an exact match counts
        }

        /// <summary>
        /// Very basic wildcard style matching: specify match one one or more domains with
        /// * in front, e.g. *.example.com.
        /// </summary>
        private static bool HostMatches(string allowHost, string originHost)
        {
            // A bare "*" host matches every host.
            if (allowHost == "*")
                return true;

            if (allowHost == originHost)
                return true;

            // For "*.example.com" the suffix is ".example.com", so "a.b.example.com" matches but
            // "example.com" itself does not.
            if (allowHost.StartsWith("*.") && originHost.EndsWith(allowHost.Substring(1)))
                return true;

            return false;
        }
        #endregion


    }
}
