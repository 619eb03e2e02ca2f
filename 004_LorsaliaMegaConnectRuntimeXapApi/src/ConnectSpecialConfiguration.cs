/*
 * Defines a space-stored, always-persisted, versioned holder for special system properties, keyed
 * by SpecialConfigId.
 */
using System;
using Lorsalia.Utilities.Generic;
using GigaSpaces.Core.Metadata;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility]
    [SpaceClass]
    public class ConnectSpecialConfiguration : IDeepComparable
    {
        public static readonly string STD_NAME = "ConnectSpecialConfiguration";

        [SpaceID(AutoGenerate = false)]
        public virtual string SpecialConfigId { get; set; }
        public virtual SpecialSystemConfigurationProperties SpecialProperties { get; set; }
        [SpacePersist]
        public virtual bool PersistAlways => true;
        [SpaceVersion]
        public virtual int Version { get; set; }

        public bool DeepCompare(object compareTo)
        {
            // The count of 4 is SpecialConfigId, SpecialProperties, PersistAlways and Version.
            // Every property except the constant PersistAlways is compared. The && chain rejects
            // null before touching any field.
            DeepCompareUtils.AssertPropertyCount<ConnectSpecialConfiguration>(this, 4);
            var csc = (compareTo as ConnectSpecialConfiguration);
            return DeepCompareUtils.Result(csc == this ||
                   csc != null &&
                   csc.SpecialConfigId == SpecialConfigId &&
                   csc.Version == Version &&
                   DeepCompareUtils.DeepCompare(csc.SpecialProperties, SpecialProperties));
        }
    }
}
