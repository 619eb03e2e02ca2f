/*
 * Extension methods over directory search results, searchers and user principals. The property
 * readers index into a result's named property values; the Try variants return null instead of
 * throwing when the name or value index is missing. AddToFilter grows a searcher's LDAP filter
 * into one AND clause, one item per call. GetStdLoginName returns machine\name for local accounts,
 * otherwise the user principal name, optionally built from the context name.
 */
using System;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;

namespace Lorsalia.Utilities.Generic
{
    public static class ActiveDirectoryEx
    {
        public static string GetSchemaClassName(this SearchResult result)
        {
            // The last objectClass value is taken as the most specific class, e.g. top, person,
            // organizationalPerson, user gives "user"; an empty collection makes the index -1, so
            // the read throws.
            ResultPropertyValueCollection objectClassCollection = result.Properties["objectClass"];
            int leafSchemaClassIndex = objectClassCollection.Count - 1;

            return (string)(objectClassCollection[leafSchemaClassIndex]);
        }

        public static object GetPropertyValue(this SearchResult result, string propertyName, int index = 0)
        {
            return result.Properties[propertyName][index];
        }

        public static object TryGetPropertyValue(this SearchResult result, string propertyName, int index = 0)
        {
            DebuggingNoTranslate.AlwaysAssert(result != null);
            // Any failure in the lookup, such as an unknown property or an index past the last
            // value, is swallowed and yields null.
            try
            {
                return result.Properties[propertyName][index];
            }
            catch
            {
            }

            return null;
        }

        public static object GetPropertyValue(this SearchResultCollection results, string propertyName, int resultIndex = 0, int valueIndex = 0)
        {
            return GetPropertyValue(results[resultIndex], propertyName, valueIndex);
        }

        public static object TryGetPropertyValue(this SearchResultCollection results, string propertyName, int resultIndex = 0, int valueIndex = 0)
        {
            DebuggingNoTranslate.AlwaysAssert(results != null);
            // Only the value lookup is guarded; the result is taken from the collection before the
            // guarded call, so an out-of-range resultIndex is not caught there.
            return TryGetPropertyValue(results[resultIndex], propertyName, valueIndex);
        }

        public static void AddToFilter(this DirectorySearcher searcher, ActiveDirectoryHelper.IFilterItem filterItem)
        {
            DebuggingNoTranslate.AlwaysAssert(filterItem != null);

            string filter = searcher.Filter;
            if (filter == ActiveDirectoryHelper.c_NoFilter || StringUtilities.IsNullOrWhiteSpace(filter))
            {
                filter = filterItem.ToString();
            }
            else
            {
                // Example: "(cn=a)" becomes "(&(cn=a)", then adding (sn=b) gives
                // "(&(cn=a)(sn=b))"; a filter already starting with "(&" loses its closing ")" so
                // the new item joins the same AND group.
                if (filter.IndexOf("(&") != 0)
                    filter = "(&" + filter;
                else
                    filter = filter.Substring(0, filter.Length - 1);

                filter += filterItem.ToString() + ")";
            }

            searcher.Filter = filter;
        }

        public static void AddToFilter(this DirectorySearcher searcher, string propertyName, string propertyValue, string operatorText = "=")
        {
            searcher.AddToFilter(new ActiveDirectoryHelper.FilterItem() { PropertyName = propertyName, PropertyValue = propertyValue, Operator = operatorText });
        }

        public static string GetStdLoginName(this UserPrincipal up, bool allowImplicitPrincipalName = false)
        {
            if (up.Context.ContextType == ContextType.Machine)
            {
                return up.Context.ConnectedServer + "\\" + up.Name;
            }
            else
            {
                string principalName = up.UserPrincipalName;
                if (principalName == null)
                {
                    // Without permission to build a name, a missing principal name is an
                    // authentication error rather than a null result.
                    if (!allowImplicitPrincipalName)
                    {
                        throw new AuthenticationException(String.Format("User '{0}' has no principal name.", up.Name), true, AuthenticationErrorId.MissingUserPrincipalName, null);
                    }

                    string domain = up.Context.Name;
                    DebuggingNoTranslate.AlwaysAssert(!StringUtilities.IsNullOrWhiteSpace(domain));
                    // The implicit form is Name@ContextName, relying on the context name being the
                    // domain.
                    principalName = up.Name + "@" + domain;

                    return principalName;
                }

                return principalName;
            }
        }
    }
}
