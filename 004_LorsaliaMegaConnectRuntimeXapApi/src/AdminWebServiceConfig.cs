/*
 * Holds the admin web service's configuration as a GigaSpaces space class built on
 * StandaloneServerConfig, with one typed property set added on top of the base server fields.
 * SetProperties and GetProperties move that set in and out through the IPropertySet interface.
 * DeepCompare checks this class's property set before delegating the remaining fields to the base
 * comparison. IfEnabled yields the instance only when InUse is true. A companion information type
 * fills a certificate list as soon as it is constructed.
 */
using System;
using GigaSpaces.Core.Metadata;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable, SpaceClass]
    [RequiresBackwardCompatibility]
    public class AdminWebServiceConfig : StandaloneServerConfig, IDeepComparable
    {
        public virtual AdminWebServiceConfigurationProperties ConfigProperties { get; set; }

        #region Constructors

        public AdminWebServiceConfig()
        {
        }

        public virtual void SetProperties(IPropertySet props)
        {
            // The cast throws InvalidCastException when props is some other IPropertySet type,
            // while a null props is stored as null.
            ConfigProperties = (AdminWebServiceConfigurationProperties)props;
        }

        public virtual IPropertySet GetProperties()
        {
            return ConfigProperties;
        }

        #endregion Constructors

        public override bool DeepCompare(object compareTo)
        {
            // The expected count is the base class's count plus one, the one being
            // ConfigProperties declared here.
            DeepCompareUtils.AssertPropertyCount<AdminWebServiceConfig>(this, BasePropertyCount + 1);
            var r = compareTo as AdminWebServiceConfig;
            // The same instance matches at once; otherwise the other object must be this type,
            // have deep-equal ConfigProperties and pass the base comparison.
            return DeepCompareUtils.Result(
                ReferenceEquals(this, compareTo) ||
                (
                    r != null &&
                    DeepCompareUtils.DeepCompare(ConfigProperties, r.ConfigProperties) &&
                    base.DeepCompare(r)
                )
            );
        }

        public override StandaloneServerType StandaloneServerType
        {
            get { return StandaloneServerType.AdminWebService; }
        }

        public AdminWebServiceConfig IfEnabled()
        {
            // A null InUse counts as disabled, so the cast only runs once a value is known to
            // exist.
            return InUse != null && (bool)InUse ? this : null;
        }

        public override string ToString()
        {
            return string.Format(
                "<AdminWebServiceConfig ServerId {0}, Version {1}, ConfigProperties {2}, InUse {3}>",
                StandaloneServerId, Version, ConfigProperties, InUse);
        }
    }

    [Serializable, RequiresBackwardCompatibility]
    public class AdminEndUserWebServiceAdditionalInformation
    {
        public CertificateList Certificates { get; set; }

        public AdminEndUserWebServiceAdditionalInformation()
        {
            Certificates = new CertificateList();
            // Loading happens in the constructor, so each new instance calls GetCertificates.
            Certificates.GetCertificates();
        }
    }
}
