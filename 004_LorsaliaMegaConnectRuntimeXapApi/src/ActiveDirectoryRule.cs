/*
 * Describes one Active Directory binding rule for a login role: a binding kind plus an optional
 * domain, object name and rule text. A factory checks which of those fields fit the chosen kind
 * and fills in the rule text. Instances are serializable and are compared field by field through
 * DeepCompare.
 */
using System;
using GigaSpaces.XAP.Space;
using GigaSpaces.XAP.Space.Metadata;
using GigaSpaces.Core.Metadata;
using Lorsalia.Utilities.Generic;
using Lorsalia.CloudConnect.Utilities;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
	[Serializable]
    [RequiresBackwardCompatibility]
	public class ActiveDirectoryRule : IDeepComparable
	{
        public ActiveDirectoryRule()
		{

		}

	    /// <summary>
	    /// Each kind accepts one shape of input. All takes nothing, AllInDomain only a domain,
	    /// Group and User a domain and an object name, and Custom only a non-empty rule. For
	    /// example, Group with domain "corp" and name "admins" passes, while adding a customRule to
	    /// it fails the check.
	    /// </summary>
	    public static ActiveDirectoryRule Create(BindingGroupType ruleType, string domain = null, string adObjectName = null, string customRule = null)
	    {
	        bool verified = false;
            switch (ruleType)
	        {
                case BindingGroupType.All:
	                if (domain == null && adObjectName == null && customRule == null)
	                {
	                    verified = true;
	                }
	                break;
                case BindingGroupType.AllInDomain:
	                if (domain != null && adObjectName == null && customRule == null)
	                {
	                    verified = true;
	                }
	                break;
                case BindingGroupType.Group:
	                if (domain != null && adObjectName != null && customRule == null)
	                {
	                    verified = true;
	                }
	                break;
                case BindingGroupType.User:
	                if (domain != null && adObjectName != null && customRule == null)
	                {
	                    verified = true;
	                }
	                break;
                case BindingGroupType.Custom:
	                if (domain == null && adObjectName == null && !string.IsNullOrEmpty(customRule))
	                {
	                    verified = true;
	                }
	                break;
	        }
            // verified stays false for any kind not listed in the switch, so such kinds also fail
            // this check.
            DebuggingNoTranslate.AlwaysAssertNoStack(verified, "Rule created with invalid data");
	        return new ActiveDirectoryRule
	        {
                BindingGroupType = ruleType,
	            ActiveDirectoryDomain = domain,
	            ActiveDirectoryObjectName = adObjectName,
                AdRule = customRule ?? ResourceGroup.BuildActiveDirectoryRule(ruleType, domain, adObjectName)
	        };
	    }

		public string AdRule { get; set; }

        public string ActiveDirectoryObjectName { get; set; }

		public BindingGroupType BindingGroupType { get; set; }

        public string ActiveDirectoryDomain { get; set; }

	    public override string ToString()
	    {
	        return String.Format("<ActiveDirectoryRule ActiveDirectoryObjectName '{0}', BindingGroupType '{1}', ActiveDirectoryDomain '{2}', AdRule '{3}'>",
                this.ActiveDirectoryObjectName,
                this.BindingGroupType,
                this.ActiveDirectoryDomain,
                this.AdRule);
	    }

	    /// <summary>
	    /// The same reference counts as equal; otherwise all four properties must match, with
	    /// strings compared by value and a null equal only to a null.
	    /// </summary>
	    public bool DeepCompare(object _compareTo)
	    {
	        ActiveDirectoryRule compareTo = _compareTo as ActiveDirectoryRule;
	        return DeepCompareUtils.Result(
	            (this == _compareTo) ||
	           (compareTo != null
	            && AdRule == compareTo.AdRule
	            && ActiveDirectoryObjectName == compareTo.ActiveDirectoryObjectName
	            && this.BindingGroupType == compareTo.BindingGroupType
                && ActiveDirectoryDomain == compareTo.ActiveDirectoryDomain
	               ));
	    }
	}
}
