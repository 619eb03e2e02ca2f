using System.Collections.Generic;

namespace Lorsalia.Utilities.Generic
{
    [RequiresBackwardCompatibility]
    [System.Serializable()]
    public class ActiveDirectoryGroup
    {
        /// <summary>
        /// Flag bits of the group type value. SECURITY_ENABLED is the top bit.
        /// </summary>
        public enum TypeBits : uint
        {
            BUILTIN_LOCAL_GROUP = 0x00000001,
            ACCOUNT_GROUP = 0x00000002,
            RESOURCE_GROUP = 0x00000004,
            UNIVERSAL_GROUP = 0x00000008,
            SECURITY_ENABLED = 0x80000000,
        };
        /// <summary>
        /// Type is int, so a value with the top bit set is negative. It sign-extends to long and
        /// still matches. For example, -2147483646 (0x80000002) gives SecurityGroup and GlobalGroup
        /// both true.
        /// </summary>
        public bool BuiltinLocalGroup { get { return (Type & (long)TypeBits.BUILTIN_LOCAL_GROUP) != 0; } }
        public bool GlobalGroup { get { return (Type & (long)TypeBits.ACCOUNT_GROUP) != 0; } }
        public bool DomainLocalGroup { get { return (Type & (long)TypeBits.RESOURCE_GROUP) != 0; } }
        public bool UniversalGroup { get { return (Type & (long)TypeBits.UNIVERSAL_GROUP) != 0; } }
        public bool SecurityGroup { get { return (Type & (long)TypeBits.SECURITY_ENABLED) != 0; } }
        /// <summary>
        /// Any group that is not security-enabled counts as a distribution group.
        /// </summary>
        public bool DistributionGroup { get { return !SecurityGroup; } }


        public readonly string DistinguishedName;
        public readonly string Name;
        public readonly int Type;
        /// <summary>
        /// The caller's list is stored as is, not copied. Only the reference is read-only.
        /// </summary>
        public readonly List<string> MemberOf;

        public ActiveDirectoryGroup(string distinguished_name, string name, int type, List<string> member_of)
        {
            DistinguishedName = distinguished_name;
            Name = name;
            Type = type;
            MemberOf = member_of;
        }

        public string Key { get { return DistinguishedName; } }
    }
}
