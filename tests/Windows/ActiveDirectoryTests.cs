/*
 * Checks the Active Directory helpers that need no directory server: filter items turned into LDAP
 * filter text, the permitted-logon-hours byte blob, and how ActiveDirectorySet refuses duplicate
 * domains and resolves user names to a domain's helper.
 */
using System;
using System.Linq;
using Lorsalia.Utilities.Generic;
using Xunit;

namespace Tests.Windows
{
    // The parts of the Active Directory job that run without a directory: LDAP filters, the logon-hours blob and the
    // domain rules of ActiveDirectorySet.
    public class ActiveDirectoryTests
    {
        [Fact]
        public void FilterItemsNestAsLdapFilterText()
        {
            // AND, NOT and OR items wrap their children as (&...), (!...) and (|...); an OR with
            // no children still prints as (|), and wildcard values are written as given.
            var filter = new ActiveDirectoryHelper.AND_FilterItem
            {
                FilterItems = new ActiveDirectoryHelper.IFilterItem[]
                {
                    new ActiveDirectoryHelper.FilterItem { PropertyName = "cn", PropertyValue = "sm*th*" },
                    new ActiveDirectoryHelper.NOT_FilterItem { FilterItem = new ActiveDirectoryHelper.FilterItem { PropertyName = "objectClass", PropertyValue = "computer" } },
                    new ActiveDirectoryHelper.OR_FilterItem(),
                },
            };
            Assert.Equal(@"(&(cn=sm*th*)(!(objectClass=computer))(|))", filter.ToString());
        }

        // Named arguments: the other constructor takes a UserPrincipal, whose assembly the tests do not reference.
        [Fact]
        public void LogonHoursBlobHoldsOneBitPerHour()
        {
            var blob = new byte[PermittedLogonTimes.LENGTH];
            var times = new PermittedLogonTimes(blob: blob);
            Assert.False(times.IsPermitted(DayOfWeek.Wednesday, 17));
            times.Allow(DayOfWeek.Wednesday, 17);
            // This is consistent with three bytes per day counted from Sunday and eight hours per
            // byte: Wednesday is day 3, so the byte is 3 × 3 + 17 / 8 = 11 and the bit is 17 % 8 =
            // 1.
            Assert.Equal(1 << 1, blob[11]);
            Assert.True(times.IsPermitted(DayOfWeek.Wednesday, 17));
            Assert.False(times.IsPermitted(DayOfWeek.Wednesday, 16));
            // Hour 24 is out of range, and a 20-byte blob is refused at construction.
            Assert.Throws<TranslationException>(() => times.IsPermitted(DayOfWeek.Monday, 24));
            Assert.Throws<TranslationException>(() => new PermittedLogonTimes(blob: new byte[20]));
        }

        /// <summary>
        /// Builds a found, configured domain with both the given and the lowercased form of each
        /// name.
        /// </summary>
        private static FullDomainInfo Domain(string dnsName, string netBiosName, params string[] upnSuffixes) => new FullDomainInfo
        {
            DomainFound = true, HaveBasicConfiguration = true, DnsName = dnsName, DnsNameLc = dnsName.ToLower(),
            NetBiosName = netBiosName, NetBiosNameLc = netBiosName.ToLower(),
            UpnSuffixes = upnSuffixes, UpnSuffixesLc = upnSuffixes.Select(s => s.ToLower()).ToArray(),
        };

        // Each domain's FullDomainInfo is handed in, as ActiveDirectoryInfo.AddToSetPlainText does.
        [Fact]
        public void DomainsMustBeDistinctAndAUserNameMustNameOne()
        {
            AuthenticationErrorId Error(Action call) => Assert.Throws<AuthenticationException>(call).ErrorId;
            using (var set = new ActiveDirectorySet())
            {
                Assert.True(set.Add("corp.example", fullDomainInfo: Domain("corp.example", "CORP", "corp.example.com")));
                // Duplicates are found when the DNS name differs only in case, when the NetBIOS
                // name does, and, below, when an added UPN suffix with a leading space and mixed
                // case matches an existing one.
                Assert.Equal(AuthenticationErrorId.DuplicateDomain, Error(() => set.Add("x", fullDomainInfo: Domain("Corp.Example", "CORP2"))));
                Assert.Equal(AuthenticationErrorId.DuplicateDomain, Error(() => set.Add("x", fullDomainInfo: Domain("corp2.example", "corp"))));
                // With ignoreDuplicates the same clash returns false instead of throwing.
                Assert.False(set.Add("x", ignoreDuplicates: true, fullDomainInfo: Domain("corp.example", "CORP2")));
                Assert.Equal(AuthenticationErrorId.DuplicateDomain, Error(() => set.Add("sales.example", fullDomainInfo: Domain("sales.example", "SALES", " Corp.Example.COM"))));
                // The refused domain left nothing behind.
                Assert.True(set.Add("sales.example", fullDomainInfo: Domain("sales.example", "SALES")));
                // Two pools remain, so the refused sales.example add left nothing behind before
                // the second attempt succeeded.
                Assert.Equal(2, set.PoolsCount);

                // Names in both the backslash and the @ form are looked up by domain; with
                // forUserAccess, a bare name, and also an @ name whose suffix is unknown, give
                // MissingDomainQualifier.
                Assert.Equal(AuthenticationErrorId.NoSuchDomain, Error(() => set.GetHelper(@"OTHER\bob")));
                Assert.Equal(AuthenticationErrorId.NoSuchDomain, Error(() => set.GetHelper("bob@other.example")));
                Assert.Equal(AuthenticationErrorId.MissingDomainQualifier, Error(() => set.GetHelper("bob", forUserAccess: true)));
                Assert.Equal(AuthenticationErrorId.MissingDomainQualifier, Error(() => set.GetHelper("bob@other.example", forUserAccess: true)));
            }
        }
    }
}
