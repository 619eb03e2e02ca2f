/*
 * Models login roles that map Active Directory rules to system roles, and converts whole lists of
 * them to and from XML for storage in property sets. LoginRoleInfo holds one role with its rules.
 * LoginRolesListCustomType renders a LoginRolesList through the two ToXml methods and parses the
 * same element layout back, so the element names in Parse and ToXml must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using System.Xml.Linq;
using Lorsalia.CloudConnect.Utilities;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility(false)]
    public class LoginRoleInfo : IDeepComparable
    {
        public string LoginRoleInfoId { get; set; }
        public string RoleName { get; set; }
        public string RoleDescription { get; set; }

        public List<ActiveDirectoryRule> AdRules { get; set; }

        public SystemRoles Roles { get; set; }
       
        public LoginRoleInfo()
        {
            // Each new instance, including those made by Parse, gets a fresh unique id, which
            // Parse then overwrites with the stored one.
            LoginRoleInfoId = StringUtilities.UniqueId();
            AdRules = new List<ActiveDirectoryRule>();
        }

        /// <summary>
        /// The property count asserted here is 6. RoleName and RoleDescription are compared
        /// along with the id, rules and roles.
        /// </summary>
        public bool DeepCompare(object _compareTo)
        {
            DeepCompareUtils.AssertPropertyCount<LoginRoleInfo>(this, 6);
            LoginRoleInfo compareTo = _compareTo as LoginRoleInfo;
            return DeepCompareUtils.Result(
                this == _compareTo ||
                (compareTo != null
                 && DeepCompareUtils.DeepCompare(AdRules, compareTo.AdRules)
                 && Roles == compareTo.Roles
                 && LoginRoleInfoId == compareTo.LoginRoleInfoId
                 && RoleName == compareTo.RoleName
                 && RoleDescription == compareTo.RoleDescription
                 ));
        }

        public override string ToString()
        {
            return String.Format("<LoginRoleInfo LoginRoleInfoId= {0}, RoleName='{1}', RoleDescription='{2}', Roles='{3}', AdRules='{4}'>",
                this.LoginRoleInfoId,
                this.RoleName, 
                this.RoleDescription,
                this.Roles,
                ListUtilities.CslString(this.AdRules));
        }
        /// <summary>
        /// Builds a new SourceInfo on each read, from the type name and the current id.
        /// </summary>
        public SourceInfo SourceInfo => new SourceInfo(GetType().Name, LoginRoleInfoId, null);
    }




    [Serializable]
    [RequiresBackwardCompatibility]
    public class LoginRolesListCustomType : SimpleTypeInfo<LoginRolesList>
    {
        public static readonly PropertySetTypeInfo CustomType = new LoginRolesListCustomType();

        LoginRolesListCustomType()
            : base(null, null)
        {
        }

        public override object Parse(string value)
        {
            // A null or empty string yields an empty list rather than an error.
            LoginRolesList result = new LoginRolesList();
            if (!string.IsNullOrEmpty(value))
            {

                var xDoc = XDocument.Parse(value);
                foreach (var loginRoleInfoElement in xDoc.Descendants("LoginRoleInfo"))
                {
                    var loginRoleInfo = new LoginRoleInfo
                    {
                        LoginRoleInfoId = XDocumentUtilities.XPathValue(loginRoleInfoElement, "LoginRoleInfoId"),
                        RoleDescription = XDocumentUtilities.XPathValue(loginRoleInfoElement, "RoleDescription"),
                        RoleName = XDocumentUtilities.XPathValue(loginRoleInfoElement, "RoleName"),
                        Roles = (SystemRoles)Enum.Parse(typeof(SystemRoles), loginRoleInfoElement.Element("Roles").Value, true)
                    };
                    result.LoginRoles.Add(loginRoleInfo);

                    // Expects AdRules to wrap an ActiveDirectoryRuleList element, the layout ToXml
                    // writes. If either element is absent, Element returns null and the chain
                    // throws.
                    foreach (var adRuleElement in loginRoleInfoElement.Element("AdRules")
                        .Element("ActiveDirectoryRuleList")
                        .Elements("ActiveDirectoryRule"))
                    {
                        // Rules are built directly rather than through ActiveDirectoryRule.Create,
                        // so stored data is not re-validated and AdRule is taken as stored rather
                        // than rebuilt.
                        var activeDirectoryRule = new ActiveDirectoryRule
                        {
                            ActiveDirectoryDomain = XDocumentUtilities.XPathValue(adRuleElement, "ActiveDirectoryDomain").EmptyAsNull(),
                            ActiveDirectoryObjectName = XDocumentUtilities.XPathValue(adRuleElement, "ActiveDirectoryObjectName").EmptyAsNull(),
                            AdRule = XDocumentUtilities.XPathValue(adRuleElement, "AdRule"),
                            BindingGroupType = (BindingGroupType)Enum.Parse(typeof(BindingGroupType), XDocumentUtilities.XPathValue(adRuleElement, "BindingGroupType", "Custom")),
                        };
                        loginRoleInfo.AdRules.Add(activeDirectoryRule);
                    }
                }
            }
            return result;
        }

        public static XElement ToXml(LoginRolesList list) 
        {
            // Each role becomes a LoginRoleInfo element with its id, name and description, its
            // nested rule list, and Roles written as the enum's text.
            return new XElement("LoginRolesList",
                list.LoginRoles.Select(info => new XElement("LoginRoleInfo",
                        new XElement("LoginRoleInfoId", info.LoginRoleInfoId),
                        new XElement("RoleName", info.RoleName),
                        new XElement("RoleDescription", info.RoleDescription),
                        new XElement("AdRules", ToXml(info.AdRules)),
                        new XElement("Roles", info.Roles)
                        ))
                        );

        }

        public static XElement ToXml(List<ActiveDirectoryRule> listActiveDirectoryRule)
        {
            // A null domain or object name is written as an empty element, which Parse maps back
            // to null.
            return new XElement("ActiveDirectoryRuleList",
                listActiveDirectoryRule.Select(
                    info => new XElement("ActiveDirectoryRule",
                        new XElement("AdRule", info.AdRule),
                        new XElement("ActiveDirectoryObjectName", info.ActiveDirectoryObjectName),
                        new XElement("BindingGroupType", info.BindingGroupType),
                        new XElement("ActiveDirectoryDomain", info.ActiveDirectoryDomain)
                        )));
        }

        public override string Render(object value)
        {
            // Requires a LoginRolesList, since any other type throws InvalidCastException. The XML
            // is rendered with the default indented formatting of XElement.ToString.
            return ToXml((LoginRolesList)value).ToString();
        }

        public override object DeepCopy(object val)
        {
            return DeepCopyWithSerialization(val);
        }
    }
}
