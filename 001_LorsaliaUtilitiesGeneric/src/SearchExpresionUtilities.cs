using System.Text;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Turns the user's search expressions into what the directory or the regex engine takes.
    /// </summary>
    public static class SearchExpresionUtilities
    {
        /// <summary>
        /// A wildcard pattern ('*' any run, '?' any one character) as an LDAP filter value: LDAP has
        /// only '*', so '?' widens to '*', and the filter's special characters are escaped (RFC 4515).
        /// Example: "sm?th(x)*" gives "sm*th\28x\29*".
        /// </summary>
        public static string ToActiveDirectoryLike(string wildcard)
        {
            var sb = new StringBuilder();
            foreach (char c in wildcard)
            {
                switch (c)
                {
                    case '*':
                    case '?':
                        sb.Append('*');
                        break;
                    case '\\':
                        sb.Append(@"\5c");
                        break;
                    case '(':
                        sb.Append(@"\28");
                        break;
                    case ')':
                        sb.Append(@"\29");
                        break;
                    case '\0':
                        sb.Append(@"\00");
                        break;
                    default:
                        sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Unlike StringUtilities.IsValidRegex, the empty pattern counts as valid; null does not.
        /// </summary>
        public static bool IsValidRegEx(string pattern)
        {
            return pattern == "" || StringUtilities.IsValidRegex(pattern);
        }
    }
}
