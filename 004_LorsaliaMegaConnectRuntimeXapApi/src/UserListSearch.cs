/*
 * Turns a free-text user search into structured constraints. ExpandFreeSearch copies the given
 * constraints and splits FreeSearchPattern into lowercased tokens. It fills the host, RDP state,
 * resource and user-name filters from prefixed tokens, then normalizes wildcards and validates the
 * regexes. The string overload starts from constraints that hold only the pattern.
 */
using Lorsalia.Utilities.Generic;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility]
    public abstract class SearchConstraints
    {
        public int? RowLimit { get; set; }

        protected SearchConstraints()
        {
        }
    }

    [Serializable]
    [RequiresBackwardCompatibility]

    public class UserListSearchConstraints : SearchConstraints
    {
        public string FreeSearchPattern { get; set; }
        public RdpSessionStateSearch? RdpSessionStatus { get; set; }
        public string ResourceNameRegex { get; set; }
        public string UserNameRegex { get; set; }
        public string HostOrIp { get; set; }
        public bool Expanded { get; private set; }

        public static UserListSearchConstraints ExpandFreeSearch(UserListSearchConstraints from)
        {
            // MemberwiseClone is a shallow copy, so the caller's object is left untouched, and
            // RowLimit and any filters it already holds carry over. A token for a filter that is
            // already set then falls through to the syntax error.
            UserListSearchConstraints c = (UserListSearchConstraints)from.MemberwiseClone();
            c.Expanded = true; 
            // Tokens are trimmed and lowercased, so regexes become lowercase. For example, "H:Srv1
            // r:a Alice" yields HostOrIp "srv1", RdpSessionStatus Connected and UserNameRegex
            // "alice".
            foreach (string s in StringUtilities.TokenizeCommandLine(from.FreeSearchPattern ?? "").Select(x=>x.Trim().ToLower()).Where(v=>!String.IsNullOrEmpty(v)))
            {
                Match m;
                if (c.HostOrIp == null && (m = Regex.Match(s, "^h(ost)?:(\\S+)$")).Success)
                {
                    c.HostOrIp = m.Groups[2].Value;
                }
                else if (!c.RdpSessionStatus.HasValue && (m = Regex.Match(s, "^r(dp)?:([*]|active|disconnected|a|d)?$")).Success)
                {
                    // An empty state, as in "r:", or "*" means any state; any other word fails the
                    // regex and ends in the syntax error below.
                    if (m.Groups[2].Value == "*" || m.Groups[2].Value == "")
                    {
                        c.RdpSessionStatus = RdpSessionStateSearch.Any;
                    }
                    else if (m.Groups[2].Value == "active" || m.Groups[2].Value == "a")
                    {
                        c.RdpSessionStatus = RdpSessionStateSearch.Connected;
                    }
                    else if (m.Groups[2].Value == "disconnected" || m.Groups[2].Value == "d")
                    {
                        c.RdpSessionStatus = RdpSessionStateSearch.Disconnected;
                    }
                    else
                    {
                        // The regex admits only the values handled above, so this branch is not
                        // reached.
                        DebuggingNoTranslate.AlwaysAssert(false, "unexpected case");
                    }
                }
                else if (c.ResourceNameRegex == null && (m = Regex.Match(s, "^a(ppname)?:(.+)$")).Success)
                {
                    c.ResourceNameRegex = m.Groups[2].Value;
                }
                else if (c.UserNameRegex == null && (m = Regex.Match(s, "^u(ser)?:(.+)$")).Success)
                {
                    c.UserNameRegex = m.Groups[2].Value;
                }
                else if (c.UserNameRegex == null && !s.Contains(":"))
                {
                    c.UserNameRegex = s;
                }
                else
                {
                    throw new TranslationException(TranslatableMessage.Create(
                                                       RuntimeClientServerInterfaceError.UserSearchSyntaxError));
                }
            }
            // "*" or empty means no user filter, so "u:*" ends with UserNameRegex null.
            if (c.UserNameRegex == "*" || c.UserNameRegex == "")
            {
                c.UserNameRegex = null;
            }
            if (c.ResourceNameRegex == "*" || c.ResourceNameRegex == "")
            {
                c.ResourceNameRegex = null;
            }
            // && binds tighter than ||, so each regex is validated only when present.
            if (c.UserNameRegex != null && !SearchExpresionUtilities.IsValidRegEx(c.UserNameRegex) || c.ResourceNameRegex != null && !SearchExpresionUtilities.IsValidRegEx(c.ResourceNameRegex))
            {
                throw new TranslationException(TranslatableMessage.Create(
                                                   RuntimeClientServerInterfaceError.UserSearchSyntaxError));
            }
            return c;
        }
        public static UserListSearchConstraints ExpandFreeSearch(string freeSearch) 
            => ExpandFreeSearch(new UserListSearchConstraints { FreeSearchPattern = freeSearch });
    }
}
