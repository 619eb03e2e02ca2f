/*
 * Serializable certificate holder whose constructor creates a CertificateList and immediately
 * calls GetCertificates on it, so each new instance is filled as it is constructed.
 */
using System;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility]
    public class EsgAdditionalInformation
    {
        public CertificateList Certificates { get; set; }

        public EsgAdditionalInformation()
        {
            Certificates = new CertificateList();
            Certificates.GetCertificates();
        }
    }
}
