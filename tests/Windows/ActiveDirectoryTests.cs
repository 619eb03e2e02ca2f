using System;
using Lorsalia.Utilities.Generic;
using Xunit;

namespace Tests.Windows
{
    // The parts of the Active Directory job that run without a directory: LDAP filters and the logon-hours blob.
    public class ActiveDirectoryTests
    {
        [Fact]
        public void FilterItemsNestAsLdapFilterText()
        {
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
            Assert.Equal(1 << 1, blob[11]);
            Assert.True(times.IsPermitted(DayOfWeek.Wednesday, 17));
            Assert.False(times.IsPermitted(DayOfWeek.Wednesday, 16));
            Assert.Throws<TranslationException>(() => times.IsPermitted(DayOfWeek.Monday, 24));
            Assert.Throws<TranslationException>(() => new PermittedLogonTimes(blob: new byte[20]));
        }
    }
}
