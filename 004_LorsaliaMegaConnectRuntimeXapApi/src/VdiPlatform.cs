/*
 * A VDI platform record kept in the space: an ID, tenant, version, in-use flag and metadata
 * wrapped around a platform type and a configuration property set, from which the display name is
 * derived. DeepCompare checks the stored fields for equality, and IfEnabled filters on InUse. The
 * two AttributeEvaluationVariables methods turn the platform type, display context and enabled
 * setting into named boolean variables.
 */
using System;
using System.Collections.Generic;
using GigaSpaces.Core.Metadata;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility(false)]
    public class VdiPlatform : IDeepComparable
    {
        [SpaceID(AutoGenerate = false)]
        public virtual string VdiPlatformId { get; set; }

        [SpaceIndex(Type = SpaceIndexType.Basic)]
        public virtual string TenantId { get; set; }

        [SpaceVersion]
        public virtual int Version { get; set; }

        [SpacePersist]
        public virtual bool PersistAlways { get { return true; } }

        public virtual bool? InUse { get; set; }
        public virtual ConfigMetaData MetaData { get; set; }

        public virtual VdiPlatformType? PlatformType { get; set; }
        public virtual VdiPlatformConfigurationProperties ConfigProperties { get; set; }

        public string Name { get { return ConfigProperties?.GetLocalValueNoInheritanceCheck<string>(VdiPlatformConfigurationProperties.PlatformName); } }
        /// <summary>
        /// Indexed lower-case form of Name. It is null when the configuration or its name is
        /// missing, and ToLower uses the current culture.
        /// </summary>
        [SpaceIndex(Type = SpaceIndexType.Basic)]
        public string NameLc { get { return Name?.ToLower(); } }

        public bool DeepCompare(object compareTo) { return DeepCompare(compareTo, false); }
        public bool DeepCompare(object compareTo, bool ignoreVersionAndMetaData)
        {
            // The expected count of 10 matches every property declared here. That includes the
            // derived PersistAlways, Name and NameLc, which the comparison below leaves out.
            DeepCompareUtils.AssertPropertyCount<VdiPlatform>(this, 10);
            VdiPlatform o = compareTo as VdiPlatform;
            // The same reference returns true at once. Otherwise the other object must be a
            // VdiPlatform with equal fields, and ignoreVersionAndMetaData skips only Version and
            // MetaData.
            return DeepCompareUtils.Result((object)this == compareTo || o != null
                                                                      && VdiPlatformId == o.VdiPlatformId
                                                                      && (ignoreVersionAndMetaData || Version == o.Version)
                                                                      && TenantId == o.TenantId
                                                                      && PlatformType == o.PlatformType
                                                                      && DeepCompareUtils.DeepCompare(ConfigProperties, o.ConfigProperties)
                                                                      && (ignoreVersionAndMetaData || DeepCompareUtils.DeepCompare(MetaData, o.MetaData))
                                                                      && InUse == o.InUse
                                                       );
        }

        /// <summary>
        /// Returns this only when InUse is true; both false and null give null.
        /// </summary>
        public VdiPlatform IfEnabled() { return InUse.HasValue && InUse.Value ? this : null; }

        public static IDictionary<string, object> AttributeEvaluationVariables(PropertySetDisplayContext context, VdiPlatformType platformType, bool enabled)
        {
            return PropertySetContextHelpers.AttributeEvaluationVariables(context, new Dictionary<string, object>
            {
                { "IsManaged",         platformType != VdiPlatformType.Unmanaged },
                { "IsUnmanaged",       platformType == VdiPlatformType.Unmanaged },
                { "IsEnabled",         enabled },
                { "IsPotato",          platformType == VdiPlatformType.Potato },
                { "IsSystemCenter2016",platformType == VdiPlatformType.SystemCenter2016 },
                { "InDetails",         context == PropertySetDisplayContext.VdiPlatformDetails },
                { "InCreation",        context == PropertySetDisplayContext.VdiPlatformCreation },
            });
        }

        public IDictionary<string, object>AttributeEvaluationVariables(PropertySetDisplayContext context)
        {
            // A null PlatformType falls back to the enum's default value. The enabled flag is read
            // from the Enabled setting, with false passed as the last argument.
            return AttributeEvaluationVariables(context, PlatformType.GetValueOrDefault(), ConfigProperties.GetValue<bool>(RemoteHostConfigurationProperties.Enabled, null, false));
        }
    }
}
