using System;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;
using System.Linq;
using System.Xml.Linq;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// What one domain says about itself: its names, UPN suffixes and password policy, read over
    /// LDAP from its domain object and its configuration partition.
    /// </summary>
    public class FullDomainInfo
    {
        public ActiveDirectorySet.DOMAIN_CONTROLLER_INFO RawDomainInfo { get; set; }

        /// <summary>
        /// The locator found a domain controller for the name.
        /// </summary>
        public bool DomainFound { get; set; }

        /// <summary>
        /// The domain object (names and password policy) could be read.
        /// </summary>
        public bool HaveBasicConfiguration { get; set; }

        /// <summary>
        /// The configuration partition (UPN suffixes, NetBIOS name) could be read.
        /// </summary>
        public bool HaveAdvancedConfiguration { get; set; }

        public Exception Exception { get; set; }

        public string DnsName { get; set; }
        public string DnsNameLc { get; set; }
        public string NetBiosName { get; set; }
        public string NetBiosNameLc { get; set; }
        public string[] UpnSuffixes { get; set; }
        public string[] UpnSuffixesLc { get; set; }
        public string DefaultNamingContext { get; set; }

        /// <summary>
        /// "LDAP://server"; a distinguished name is appended after a slash.
        /// </summary>
        public string LdapPath { get; set; }
        public string UserWithDirectoryEntryAccess { get; set; }
        public string PasswordForDirectoryEntryAccess { get; set; }
        public bool Secured { get; set; }
        public string UseDomainController { get; set; }

        public double MaxPasswordAgeDays { get; set; }
        public double MinPasswordAgeDays { get; set; }
        public int MinPasswordLength { get; set; }
        public int LockoutThreshold { get; set; }

        /// <summary>
        /// A null or empty name is the domain this computer belongs to, or the machine itself when
        /// it belongs to none; a name that is no domain is taken as a machine.
        /// </summary>
        public static PrincipalContext GetPrincipalContext(string domain)
        {
            if (string.IsNullOrEmpty(domain))
            {
                try
                {
                    Domain.GetComputerDomain().Dispose();
                    return new PrincipalContext(ContextType.Domain);
                }
                catch
                {
                    return new PrincipalContext(ContextType.Machine);
                }
            }
            return ActiveDirectoryHelper.IsDomain(domain)
                ? new PrincipalContext(ContextType.Domain, domain)
                : new PrincipalContext(ContextType.Machine, domain);
        }

        /// <summary>
        /// A given domain controller is bound instead of the name.
        /// </summary>
        public static PrincipalContext GetPrincipalContext(ContextType contextType, string name, string container,
            string userName, string password, string domainController, ContextOptions contextOptions)
        {
            return new PrincipalContext(contextType, domainController ?? name, container, contextOptions, userName, password);
        }

        /// <summary>
        /// Never throws unless throwOnError is set: a failure is left in Exception, with DomainFound and
        /// HaveBasicConfiguration telling how far the discovery got.
        /// </summary>
        public static FullDomainInfo GetFullDomainInfo(string domain, string userName, string password, bool secured,
            string domainController = null, bool forceRediscovery = false, bool throwOnError = false, bool verbose = false)
        {
            var fdi = new FullDomainInfo
            {
                Secured = secured,
                UserWithDirectoryEntryAccess = userName.EmptyAsNull(),
                PasswordForDirectoryEntryAccess = userName.EmptyAsNull() == null ? null : password,
                UseDomainController = domainController.EmptyAsNull(),
            };
            try
            {
                fdi.RawDomainInfo = ActiveDirectorySet.GetDomainInfo(domain, forceRediscovery: forceRediscovery);
                fdi.DomainFound = true;
                fdi.DnsName = fdi.RawDomainInfo.DomainName;
                fdi.DnsNameLc = fdi.DnsName.ToLower();
                fdi.LdapPath = "LDAP://" + (fdi.UseDomainController ?? fdi.DnsName);
                string configurationNamingContext;
                using (var rootDse = fdi.Entry("RootDSE"))
                {
                    fdi.DefaultNamingContext = (string)rootDse.Properties["defaultNamingContext"].Value;
                    configurationNamingContext = (string)rootDse.Properties["configurationNamingContext"].Value;
                }
                fdi.ReadPasswordPolicy();
                fdi.HaveBasicConfiguration = true;
                fdi.ReadPartitions(configurationNamingContext);
                fdi.HaveAdvancedConfiguration = true;
            }
            catch (Exception e)
            {
                DebuggingEx.VerboseDebugMessage("FullDomainInfo {0}: {1}", domain, e.Message);
                fdi.Exception = e;
                if (throwOnError)
                {
                    throw;
                }
            }
            if (fdi.DomainFound && fdi.NetBiosName == null)
            {
                // Without the configuration partition the locator still knows the flat name.
                ActiveDirectorySet.GetDomainNetBiosName(fdi.DnsName, false, out string netBios);
                fdi.NetBiosName = netBios;
                fdi.NetBiosNameLc = netBios?.ToLower();
            }
            if (verbose)
            {
                DebuggingNoTranslate.OutputDebugString("{0}", fdi.ToXml());
            }
            return fdi;
        }

        private DirectoryEntry Entry(string distinguishedName)
        {
            return new DirectoryEntry(LdapPath + "/" + distinguishedName, UserWithDirectoryEntryAccess, PasswordForDirectoryEntryAccess,
                Secured ? AuthenticationTypes.Secure : AuthenticationTypes.None);
        }

        /// <summary>
        /// The ages are stored as negative counts of 100 ns; "never" (long.MinValue) becomes 0 days.
        /// </summary>
        private void ReadPasswordPolicy()
        {
            using (var domainEntry = Entry(DefaultNamingContext))
            {
                var r = ActiveDirectorySet.FindOne(domainEntry, SearchScope.Base, "(objectClass=*)", new[] {
                    ActiveDirectorySet.c_propertyName_minPwdLength, ActiveDirectorySet.c_propertyName_maxPwdAge,
                    ActiveDirectorySet.c_propertyName_minPwdAge, ActiveDirectorySet.c_propertyName_lockoutThreshold });
                MinPasswordLength = Convert.ToInt32(r?.TryGetPropertyValue(ActiveDirectorySet.c_propertyName_minPwdLength) ?? 0);
                LockoutThreshold = Convert.ToInt32(r?.TryGetPropertyValue(ActiveDirectorySet.c_propertyName_lockoutThreshold) ?? 0);
                MaxPasswordAgeDays = AgeDays(r?.TryGetPropertyValue(ActiveDirectorySet.c_propertyName_maxPwdAge));
                MinPasswordAgeDays = AgeDays(r?.TryGetPropertyValue(ActiveDirectorySet.c_propertyName_minPwdAge));
            }
        }

        private static double AgeDays(object value)
        {
            long ticks = Convert.ToInt64(value ?? 0L);
            return ticks == long.MinValue ? 0 : TimeSpan.FromTicks(Math.Abs(ticks)).TotalDays;
        }

        /// <summary>
        /// The Partitions container holds the forest's extra UPN suffixes, and this domain's crossRef its
        /// NetBIOS name. The DNS name is always a UPN suffix too.
        /// </summary>
        private void ReadPartitions(string configurationNamingContext)
        {
            using (var partitions = Entry("CN=Partitions," + configurationNamingContext))
            {
                var r = ActiveDirectorySet.FindOne(partitions, SearchScope.Base, "(objectClass=*)", new[] { ActiveDirectorySet.c_propertyName_upnSuffixes });
                var suffixes = r != null && r.Properties.Contains(ActiveDirectorySet.c_propertyName_upnSuffixes)
                    ? r.Properties[ActiveDirectorySet.c_propertyName_upnSuffixes].Cast<object>().Select(s => s.ToString())
                    : Enumerable.Empty<string>();
                UpnSuffixes = new[] { DnsName }.Concat(suffixes).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
                UpnSuffixesLc = UpnSuffixes.Select(s => s.ToLower()).ToArray();
                var crossRef = ActiveDirectorySet.FindOne(partitions, SearchScope.OneLevel, $"(&(objectClass=crossRef)(nCName={DefaultNamingContext}))",
                    new[] { ActiveDirectorySet.c_propertyName_netBiosName, ActiveDirectorySet.c_propertyName_dnsRoot });
                NetBiosName = (string)crossRef?.TryGetPropertyValue(ActiveDirectorySet.c_propertyName_netBiosName);
                NetBiosNameLc = NetBiosName?.ToLower();
            }
        }

        public XElement ToXml()
        {
            return new XElement("FullDomainInfo",
                new XElement("DomainFound", DomainFound),
                new XElement("HaveBasicConfiguration", HaveBasicConfiguration),
                new XElement("HaveAdvancedConfiguration", HaveAdvancedConfiguration),
                new XElement("DnsName", DnsName ?? ""),
                new XElement("NetBiosName", NetBiosName ?? ""),
                new XElement("DomainController", RawDomainInfo.DomainControllerName ?? ""),
                new XElement("UpnSuffixes", UpnSuffixes == null ? "" : UpnSuffixes.CslString()),
                new XElement("MinPasswordLength", MinPasswordLength),
                new XElement("MaxPasswordAgeDays", MaxPasswordAgeDays),
                new XElement("MinPasswordAgeDays", MinPasswordAgeDays),
                new XElement("LockoutThreshold", LockoutThreshold),
                new XElement("Exception", Exception?.ToString() ?? ""));
        }
    }
}
