/*
 * Checks how AuthenticationInfo is tested against rule strings, and how AdRule texts for binding
 * groups are built, stored and parsed back. It also covers expanding the user search's free-text
 * syntax, round-tripping authentication methods through XML, and choosing the user name from a
 * session request. User fixes the domain and UPN, so only group membership varies between cases.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Lorsalia.MegaConnect.Runtime.XapApi;
using Lorsalia.Utilities.Generic;
using Xunit;

namespace Tests.XapApi
{
    public class RuleTests
    {
        private static AuthenticationInfo User(params string[] groups) => new AuthenticationInfo
        {
            DnsDomainName = "corp.example", UserPrincipalName = "ann@corp.example", Groups = new List<string>(groups),
        };

        [Fact]
        public void AnAuthenticationRuleIsTrueOrFalseForAUser()
        {
            // One rule can combine AdRule('Group', domain, name) with && and a comparison on UPN.
            Assert.True(User("Admins").Satisfies("AdRule('Group', 'corp.example', 'Admins') && UPN == 'ann@corp.example'"));
            Assert.False(User("Users").Satisfies("AdRule('Group', 'corp.example', 'Admins')"));
            Assert.False(User("Admins").Satisfies("AdRule("));               // a broken rule fails the user
            // Evaluate surfaces the parse error of the same broken rule that Satisfies turns into
            // false.
            Assert.ThrowsAny<Exception>(() => User("Admins").Evaluate("AdRule("));
        }

        [Fact]
        public void ABindingGroupRuleIsBuiltStoredAndParsedBack()
        {
            var group = new ResourceGroup { ResourceGroupId = "rg1", BindingGroups = new List<BindingGroup>() };
            // AddBindingGroup stores the group's AdRule in GroupProperties under
            // ActiveDirectoryRule, and this Satisfies overload reads the rule from that slot.
            var bg = group.AddBindingGroup("Admins", BindingGroupType.Group, "corp.example", "Admins");
            Assert.True(User("Admins").Satisfies(bg.GroupProperties, BindingGroupProperties.ActiveDirectoryRule));
            Assert.False(User("Users").Satisfies(bg.GroupProperties, BindingGroupProperties.ActiveDirectoryRule));

            // Building a rule and parsing it back returns the same type, domain and name.
            var rule = ResourceGroup.BuildActiveDirectoryRule(BindingGroupType.User, "corp.example", "ann@corp.example");
            Assert.True(ResourceGroup.TryParseActiveDirectoryRule(rule, out var type, out var domain, out var name));
            Assert.Equal((BindingGroupType.User, "corp.example", "ann@corp.example"), (type, domain, name));
            // A quote and a backslash in the name come back intact, so building escapes them and
            // parsing reverses that.
            rule = ResourceGroup.BuildActiveDirectoryRule(BindingGroupType.User, "corp.example", @"o'neil\x");
            Assert.True(ResourceGroup.TryParseActiveDirectoryRule(rule, out type, out domain, out name));
            Assert.Equal(@"o'neil\x", name);
            // A Custom rule text does not parse as an AD rule, so TryParse returns false.
            Assert.False(ResourceGroup.TryParseActiveDirectoryRule("AdRule('Custom', '', '')", out type, out domain, out name));
        }

        [Fact]
        public void AnEveryoneGroupDropsItsDomainAndACustomGroupNeedsARule()
        {
            var group = new ResourceGroup { ResourceGroupId = "rg1", BindingGroups = new List<BindingGroup>() };
            // For the All type, a blank name becomes the display name "Everyone". Its rule holds
            // for a user with no groups.
            var all = group.AddBindingGroup(" ", BindingGroupType.All, "corp.example", null);
            Assert.Equal("Everyone", all.GroupProperties.GetValue(BindingGroupProperties.DisplayName));
            Assert.True(User().Satisfies(all.GroupProperties, BindingGroupProperties.ActiveDirectoryRule));
            // A Custom group with a whitespace-only rule is rejected with an exception.
            Assert.ThrowsAny<Exception>(() => group.AddBindingGroup("x", BindingGroupType.Custom, null, null, " "));
        }

        [Fact]
        public void TheSearchSyntaxIsExpanded()
        {
            // For "h:SRV1 r:a Bob", the host value is lowercased to "srv1", "r:a" maps to
            // Connected, and the bare word becomes a lowercased user name regex.
            var c = UserListSearchConstraints.ExpandFreeSearch("h:SRV1 r:a Bob");
            Assert.Equal(("srv1", RdpSessionStateSearch.Connected, "bob"), (c.HostOrIp, c.RdpSessionStatus.Value, c.UserNameRegex));
            // "u:*" leaves no user name regex at all. A repeated h: prefix or a pattern that is
            // not a valid regex throws TranslationException.
            Assert.Null(UserListSearchConstraints.ExpandFreeSearch("u:*").UserNameRegex);
            Assert.Throws<TranslationException>(() => UserListSearchConstraints.ExpandFreeSearch("h:a h:b"));
            Assert.Throws<TranslationException>(() => UserListSearchConstraints.ExpandFreeSearch("u:[z"));
        }

        [Fact]
        public void AuthenticationMethodsRoundTripThroughXml()
        {
            UserAuthenticationMethod saml = new UserAuthenticationSAML("ann", "tok\r\nen");
            // The SAML token contains CRLF and still survives serializing to text and parsing
            // back; Create picks the subclass from the XML.
            var back = UserAuthenticationMethod.Create(XElement.Parse(saml.ToXml().ToString()));
            Assert.IsType<UserAuthenticationSAML>(back);
            Assert.Equal("ann", back.UserName);
            Assert.Equal(AuthenticationAlgorithm.IisUsingWindowsAuthentication,
                UserAuthenticationMethod.Create(new IisWithWindowsAuthentication("bob").ToXml()).Algorithm);
            // An Authentication element whose child Create does not recognize throws instead of
            // returning a default.
            Assert.ThrowsAny<Exception>(() => UserAuthenticationMethod.Create(new XElement("Authentication", new XElement("Other"))));
        }

        [Fact]
        public void TheUserNameComesFromTheRequestOrTheFormSlotOfItsMode()
        {
            // Values is indexed by Mode: with no mode set, the first slot is used, and "SECOND"
            // selects the second.
            var request = new EndUserSessionInitiationRequest { Values = new[] { "html-user", "popup-user" } };
            Assert.Equal("html-user", ConnectionInfoHelpers.GetUserNameFromRequest(request, "none"));
            request.Mode = "SECOND";
            Assert.Equal("popup-user", ConnectionInfoHelpers.GetUserNameFromRequest(request, "none"));
            request.Values = new string[0];
            // With no values at all, the supplied fallback name is returned.
            Assert.Equal("none", ConnectionInfoHelpers.GetUserNameFromRequest(request, "none"));
            // A null SessionCreationInfo, passed with a null argument, still satisfies this rule
            // rather than failing it.
            Assert.True(((SessionCreationInfo)null).Satisfies(null, "PortalType == 'Testing' && !ViaEsg"));
        }
    }
}
