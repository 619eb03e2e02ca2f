/*
 * Supplies NHibernate custom column types. A generic IUserType stores any object in one binary
 * blob column via SerializationUtilities, and a set of subclasses only set its type parameter. Two
 * enum-as-string types give their columns set lengths. A DateTime2 type labels values read back as
 * UTC and seeds versions from the current UTC time. Each subclass is a concrete, non-generic class
 * name that a mapping can reference.
 */
using System;
using System.Collections.Generic;
using Lorsalia.Utilities.Generic;
using GigaSpaces.Core.Metadata;
using Lorsalia.CloudConnect.Utilities;
using static Lorsalia.CloudConnect.Utilities.XapConnectionOptions;
using NHibernate.Engine;
using NHibernate.SqlTypes;
using NHibernate.Type;
using NHibernate;
using NHibernate.UserTypes;
using System.Runtime.Serialization.Formatters.Binary;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    /// <summary>
    /// Values pass through unchanged in Assemble, Disassemble, DeepCopy and Replace; only
    /// NullSafeGet and NullSafeSet serialize.
    /// </summary>
    public class HibernateSerializer<T> : IUserType
    {
        public object Assemble(object cached, object owner) => DeepCopy(cached);
        /// <summary>
        /// Returns the same reference, so a snapshot taken through it is the live object and Equals
        /// sees x == y. A mapped object changed in place therefore compares equal to its snapshot,
        /// and only assigning a new instance registers a change.
        /// </summary>
        public object DeepCopy(object value) => value;
        public object Disassemble(object value) => DeepCopy(value);
        public new bool Equals(object x, object y)
        {
            if (x == y)
            {
                return true;
            }
            if (x == null || y == null)
            {
                return false;
            }
            // Falls back to the value's own Equals, which for the list and set types is reference
            // equality, so two distinct List<string> holding the same items compare unequal.
            return x.Equals(y);
        }

        public int GetHashCode(object x) => x.GetHashCode();

        public bool IsMutable => false;

        public object NullSafeGet(DbDataReader rs, string[] names, ISessionImplementor session, object owner)
        {
            // Only the first column name is used, matching the single blob column declared in
            // SqlTypes.
            int index = rs.GetOrdinal(names[0]);
            if (rs.IsDBNull(index))
            {
                return null;
            }
            // The blob is deserialized as object, not T, so the result's type is whatever was
            // serialized.
            return SerializationUtilities.DeserializeObjectFromByteArray<object>((byte[])NHibernateUtil.BinaryBlob.NullSafeGet(rs, names[0], session));
        }

        public void NullSafeSet(DbCommand cmd, object value, int index, ISessionImplementor session)
        {
            if (value == null || value == DBNull.Value)
            {
                // Null and DBNull both become a database null, written through the String type
                // rather than the blob type.
                NHibernateUtil.String.NullSafeSet(cmd, null, index, session);
            }
            else
            {
                byte[] objectBytes = SerializationUtilities.SerializeObjectToByteArray(value);
                NHibernateUtil.BinaryBlob.Set(cmd, objectBytes, index, session);
            }

        }

        public object Replace(Object original, Object target, Object owner) => original;

        public Type ReturnedType => typeof(T);

        public SqlType[] SqlTypes => new SqlType[] { NHibernateUtil.BinaryBlob.SqlType };
    }

    public class SystemConfigurationPropertiesSerializer : HibernateSerializer<SystemConfigurationProperties>
    {
    }

    public class RadiusConfigurationPropertiesSerializer : HibernateSerializer<RadiusConfigurationProperties>
    {
    }

    public class EsgConfigurationPropertiesSerializer : HibernateSerializer<EsgConfigurationProperties>
    {
    }

    public class RemoteAgentConfigurationPropertiesSerializer : HibernateSerializer<RemoteAgentConfigurationProperties>
    {
    }

    public class EndUserPropertiesSerializer : HibernateSerializer<EndUserProperties>
    {
    }

    public class RemoteHostConfigurationPropertiesSerializer : HibernateSerializer<RemoteHostConfigurationProperties>
    {
    }
    public class VdiPlatformConfigurationPropertiesSerializer : HibernateSerializer<VdiPlatformConfigurationProperties>
    {
    }
    public class RemoteAgentWebServiceConfigurationPropertiesSerializer : HibernateSerializer<RemoteAgentWebServiceConfigurationProperties>
    {
    }

    /// <summary>
    /// Behaves the same as StringListSerializer; both map List&lt;string&gt;.
    /// </summary>
    public class RemoteHostConfigHostClassificationTagsSerializer : HibernateSerializer<List<string>>
    {
    }

    public class RemoteHostGroupConfigurationPropertiesSerializer : HibernateSerializer<RemoteHostGroupConfigurationProperties>
    {
    }

    public class StringListSerializer : HibernateSerializer<List<string>>
    {
    }

    public class HashSetSerializer : HibernateSerializer<HashSet<string>>
    {
    }

    public class AppDisplayPropertiesSerializer : HibernateSerializer<AppDisplayProperties>
    {
    }

    public class ConnectionPropertiesSerializer : HibernateSerializer<ConnectionProperties>
    {
    }

    public class ConfigMetaDataSerializer : HibernateSerializer<ConfigMetaData>
    {
    }

    public class BindingPropertiesSerializer : HibernateSerializer<ResourceBindingProperties>
    {
    }

    public class SpecialPropertiesSerializer : HibernateSerializer<SpecialSystemConfigurationProperties>
    {
    }

    public class BindingGroupsSerializer : HibernateSerializer<List<BindingGroup>>
    {
    }

    public class TenantPropertiesSerializer : HibernateSerializer<TenantProperties>
    {
    }

    public class EndUserWebServiceConfigurationPropertiesSerializer : HibernateSerializer<EndUserWebServiceConfigurationProperties> { }
    public class CloudConnectBLServiceConfigurationPropertiesSerializer : HibernateSerializer<CloudConnectBLServiceConfigurationProperties> { }
    public class AdminWebServiceConfigurationPropertiesSerializer : HibernateSerializer<AdminWebServiceConfigurationProperties> { }

    public class PriorityLevelStringType : EnumStringType
    {
        /// <summary>
        /// Enum values are stored as their names in a string column of length 30;
        /// SessionEndReasonStringType below uses 100.
        /// </summary>
        public PriorityLevelStringType() : base(typeof(PriorityLevel), 30)
        {
        }
    }
    public class SessionEndReasonStringType : EnumStringType
    {
        public SessionEndReasonStringType() : base(typeof(SessionEndReason), 100)
        {
        }
    }
    public class DateTime2TypeUtc : DateTime2Type
    {
        public DateTime2TypeUtc() : base()
        {
        }
        public override string Name => "DateTime2Utc";

        public override object Get(DbDataReader rs, int index, ISessionImplementor session)
        {
            // The raw column value is converted and then only relabelled as UTC, not shifted: a
            // stored 10:00 is returned as 10:00 UTC.
            var val = rs[index];
            try
            {
                return
                    DateTime.SpecifyKind(Convert.ToDateTime(val),
                        DateTimeKind.Utc);
            }
            catch (Exception ex)
            {
                // Any conversion failure, a DBNull column included, is rethrown as a
                // FormatException that carries the raw value's text, with the original as the
                // inner exception.
                throw new FormatException($"Input string '{val}' was not in the correct format.", ex);
            }
        }

        /// <summary>
        /// Writes the DateTime as given, with no kind conversion, so a local time is stored as its
        /// local clock reading and later read back labelled UTC.
        /// </summary>
        public override void Set(DbCommand st, object value, int index, ISessionImplementor session)
        {
            ((IDataParameter)st.Parameters[index]).Value = (DateTime)value;
        }
        public override bool IsEqual(object x, object y)
        {
            if (x == y)
            {
                return true;
            }
            if (x == null || y == null)
            {
                return false;
            }
            return x.Equals(y);
        }

        /// <summary>
        /// Version increments use the current UTC time rather than adding to the previous value
        /// (the base Next returns Seed).
        /// </summary>
        public override object Seed(ISessionImplementor session)
        {
            return DateTime.UtcNow;
        }
    }
}
