using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// One certificate of the machine's personal store, as a service reports it to the grid.
    /// </summary>
    [Serializable]
    [RequiresBackwardCompatibility]
    public class CertificateListItem
    {
        public string Subject { get; set; }
        public string Issuer { get; set; }
        public string Thumbprint { get; set; }
        public string FriendlyName { get; set; }
        public DateTime NotAfter { get; set; }
        public bool HasPrivateKey { get; set; }
        /// <summary>
        /// The OIDs of the certificate's extensions, so a component certificate can be found by its extension OID.
        /// </summary>
        public List<string> ExtensionOids { get; set; }
    }

    /// <summary>
    /// The certificates of the local machine's personal store, read by GetCertificates.
    /// </summary>
    [Serializable]
    [RequiresBackwardCompatibility]
    public class CertificateList : List<CertificateListItem>
    {
        public void GetCertificates()
        {
            Clear();
            var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);
            try
            {
                foreach (var c in store.Certificates)
                {
                    var oids = new List<string>();
                    foreach (var e in c.Extensions)
                        oids.Add(e.Oid.Value);
                    Add(new CertificateListItem
                    {
                        Subject = c.Subject, Issuer = c.Issuer, Thumbprint = c.Thumbprint, FriendlyName = c.FriendlyName,
                        NotAfter = c.NotAfter, HasPrivateKey = c.HasPrivateKey, ExtensionOids = oids,
                    });
                }
            }
            finally
            {
                store.Close();
            }
        }
    }

    public static class CertificateUtilities
    {
        /// <summary>
        /// The arc under which each component's certificate carries its own extension OID (a UUID-based OID,
        /// 2.25.n, that needs no registration).
        /// </summary>
        public const string BaseExtensionOid = "2.25.92698108253755414805411911984485072544";

        public enum ComponentCertificateOidSuffix
        {
            Base = 0,
            LorsaliaServer = 1,
            AdminService = 2,
            EndUserWebServiceHandler = 3,
        }

        /// <summary>
        /// Base gives the arc itself; every other component its own number under it.
        /// </summary>
        public static Oid GetCertificateExtensionOid(ComponentCertificateOidSuffix suffix)
        {
            return new Oid(suffix == ComponentCertificateOidSuffix.Base ? BaseExtensionOid : BaseExtensionOid + "." + (int)suffix);
        }
    }
}
