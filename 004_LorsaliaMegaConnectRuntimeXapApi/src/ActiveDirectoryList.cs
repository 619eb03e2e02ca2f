/*
 * Holds an ordered list of ActiveDirectoryInfo entries in which position 0 is the default domain.
 * Lookups and removals match DomainName case-insensitively under the invariant culture.
 * SetDefaultDomain chains FindDomain, RemoveDomain and Add(..., true) to move an entry to the
 * front. Two non-serialized fields hold a cached ActiveDirectorySet and a ManualResetEvent.
 * Dispose disposes and clears both. Neither field is part of DeepCompare.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Threading;
using System.Xml.Serialization;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable, RequiresBackwardCompatibility]
    public class ActiveDirectoryList : IDeepComparable, IDisposable
    {
        /// <summary>
        /// Created empty in the constructor. The setter is private, but the list object is public,
        /// so callers can still change its contents directly as well as through Add, RemoveDomain
        /// and SetDefaultDomain.
        /// </summary>
        public List<ActiveDirectoryInfo> ActiveDirectories { get; private set; }

        // cache these for performance
        [NonSerialized]
        public ActiveDirectorySet CachedSet;
        [NonSerialized]
        public ManualResetEvent CreationCompleteEvent;

        /// <summary>
        /// Starts with no domains, so FindDomain returns null until something is added.
        /// </summary>
        public ActiveDirectoryList()
        {
            ActiveDirectories = new List<ActiveDirectoryInfo>();
        }

        /// <summary>
        /// Returns true when compareTo is this same instance, or is an ActiveDirectoryList whose
        /// ActiveDirectories deep-compare equal. Null or another type gives false. Before
        /// comparing, it asserts the class's property count.
        /// </summary>
        public bool DeepCompare(object compareTo)
        {
            DeepCompareUtils.AssertPropertyCount<ActiveDirectoryList>(this, 4);

            var adl = compareTo as ActiveDirectoryList;

            return DeepCompareUtils.Result(
                this == compareTo 
                || adl != null && DeepCompareUtils.Result(
                    adl != null && DeepCompareUtils.DeepCompare(ActiveDirectories, adl.ActiveDirectories)
                    ));
        }

        public override string ToString()
        {
            // Shows only the domain names, in list order, so the default domain comes first.
            return $"<ActiveDirectoryList {ListUtilities.CslString(ActiveDirectories.Select(a => a.DomainName))}>";
        }

        public ActiveDirectoryInfo FindDomain(string domainName)
        {
            // Returns the first match, so with duplicate names the earlier entry wins. Returns
            // null when nothing matches.
            return ActiveDirectories.FirstOrDefault(aa => aa.DomainName.EqualsInvariantIgnoreCase(domainName));
        }

        public bool RemoveDomain(string domainName)
        {
            // RemoveAll drops every entry with the name, not just the first; the result is true if
            // at least one went.
            return ActiveDirectories.RemoveAll(aa => aa.DomainName.EqualsInvariantIgnoreCase(domainName))!=0;
        }

        public void SetDefaultDomain(string domainName)
        {
            // The lookup must come before the removal so the entry object is kept for reinsertion.
            // Example: [A, B, C] with "c" gives [C, A, B], and any duplicate C entries collapse
            // into one.
            var domainToSetDefault = FindDomain(domainName);
            DebuggingNoTranslate.AlwaysAssert(domainToSetDefault != null, "Domain " + domainName + " not found");
            RemoveDomain(domainName);
            Add(domainToSetDefault, true);
        }

        /// <summary>
        /// No duplicate check: adding a name that is already present keeps both entries.
        /// </summary>
        public void Add(ActiveDirectoryInfo info, bool isDefault = false)
        {
            if (isDefault)
            {
                ActiveDirectories.Insert(0, info);
            }
            else
            {
                ActiveDirectories.Add(info);
            }
        }

        #region IDisposable Support
        private bool disposedValue = false; // To detect redundant calls

        /// <summary>
        /// Managed members are disposed only when disposing is true; the finalizer path only sets
        /// the flag. The disposedValue flag makes repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    CachedSet?.Dispose();
                    CachedSet = null;
                    CreationCompleteEvent?.Dispose();
                    CreationCompleteEvent = null;
                }

                disposedValue = true;
            }
        }

        // This code added to correctly implement the disposable pattern.
        ~ActiveDirectoryList()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(false);
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            // Cleanup is already done, so the finalizer is not needed.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
