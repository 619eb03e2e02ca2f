/*
 * Serializable holder for certificate information; its constructor creates a certificate list and
 * calls GetCertificates on it at once.
 */
using System;
using System.ServiceModel;
using Lorsalia.Utilities;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility]
    public class RemoteAgentEndUserWebServiceAdditionalInformation
    {
        public CertificateList Certificates { get; set; }
        public RemoteAgentEndUserWebServiceAdditionalInformation()
        {
            Certificates = new CertificateList();
            Certificates.GetCertificates();
        }
    }
}
