/*
 * Serializable, backward-compatible holder that pairs a certificate list with a portal URL; both
 * are null until set.
 */
using Lorsalia.Utilities.Generic;
using System;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
	[Serializable]
    [RequiresBackwardCompatibility]
	public class EndUserWebServiceAdditionalInformation
    {
        public CertificateList Certificates { get; set; }
        public String PortalUrl { get; set; }
    }
}
