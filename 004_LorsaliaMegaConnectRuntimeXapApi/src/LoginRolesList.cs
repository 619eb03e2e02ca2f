/*
 * Holds an initially empty, ordered list of LoginRoleInfo entries, which DeepCompare compares by
 * content.
 */
using Lorsalia.Utilities.Generic;
using System;
using System.Collections.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility]
    public class LoginRolesList : IDeepComparable
    {
        public List<LoginRoleInfo> LoginRoles { get; private set; }

        public LoginRolesList()
        {
            LoginRoles = new List<LoginRoleInfo>();
        }

        public bool DeepCompare(Object compareTo)
        {
            DeepCompareUtils.AssertPropertyCount<LoginRolesList>(this, 1);
            LoginRolesList o = compareTo as LoginRolesList;
            // Returns true for the same reference; otherwise another LoginRolesList is required,
            // and DeepCompareUtils compares the two lists.
            return DeepCompareUtils.Result(this == compareTo ||
                (o != null && DeepCompareUtils.Result(o != null && DeepCompareUtils.DeepCompare(LoginRoles, o.LoginRoles))));
        }
    }
}
