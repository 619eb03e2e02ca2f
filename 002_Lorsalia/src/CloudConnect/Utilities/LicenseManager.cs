/*
 * Creates and checks signed license XML. CreateLicenseFile serializes the restrictions, hashes
 * that text with SHA-256, encrypts the hash with SimpleEncryptor using a site key and salt, and
 * stores the Base64 result beside the restrictions under a License root. InternalGetLicenseState
 * parses such a blob and recomputes the signature with a site key taken from the site info or, in
 * live mode, from the machine's BIOS UUID or a domain GUID. It then runs a fixed sequence of
 * checks and returns the first failing status. Validate parses the license only to learn its type,
 * files the single salt under that type, and then hands over.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;
using Lorsalia.MegaConnect;
using Lorsalia.MegaConnect.Runtime.XapApi;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.CloudConnect.Utilities
{
    internal static class LicenseManager
    {
        /// <summary>
        /// The internal demo values are exposed to callers, and the private maximums below are the
        /// limits InternalGetLicenseState enforces.
        /// </summary>
        internal const int NUMBER_OF_SESSION_FOR_DEMO_LICENSE = 100;
        const int MAX_NUMBER_OF_SESSION_FOR_DEMO_LICENSE = 100;
        const int MAX_NUMBER_OF_DAYS_FOR_DEMO_LICENSE = 60;
        internal const int NUMBER_OF_DAYS_FOR_A_DEMO_LICENSE = 60;

        /// <summary>
        /// A test license is rejected when it expires more than one day after the check.
        /// </summary>
        const int MAX_NUMBER_OF_DAYS_FOR_TEST_LICENSE = 1;

        static string CreateSignature(byte[] salt, XElement restrictionXMLElement, string siteKey)
        {
            // The signed text is the element serialized without indentation, so the same
            // restrictions give the same text when the signature is recomputed after parsing.
            string sDataToSign = restrictionXMLElement.ToString(SaveOptions.DisableFormatting);
            string key = siteKey;

            using (var sha256 = System.Security.Cryptography.SHA256.Create())
            {
                var dataSha256 = sha256.ComputeHash(Encoding.UTF8.GetBytes(sDataToSign));
                // Checking the signature needs the same key and salt, so a license signed with one
                // site key does not match when checked against another key.
                string signature = Convert.ToBase64String(new SimpleEncryptor(key, salt).Encrypt(dataSha256));
                return signature;
            }
        }

        internal static XDocument CreateLicenseFile(SiteLicenseInfo siteInfo, byte[] saltData, LicenseInfo restrictions, bool allowExpired = false)
        {
            Debugging.AlwaysAssert(CloudConnectUtilitiesError.SiteInfoIsNull, siteInfo != null);
            // allowExpired skips only the two date checks. The session count and the two names are
            // always asserted.
            Debugging.AlwaysAssert(CloudConnectUtilitiesError.ExpirationDateMustBeInTheFuture, allowExpired || restrictions.ExpirationDate > DateTime.UtcNow);
            Debugging.AlwaysAssert(CloudConnectUtilitiesError.MaintenanceDateMustBeInTheFuture, allowExpired || restrictions.MaintenanceExpirationDate > DateTime.UtcNow);
            Debugging.AlwaysAssert(CloudConnectUtilitiesError.NumberOfSessionMustBeGreaterThan0, restrictions.NumberOfSessionsAllowed > 0);
            Debugging.AlwaysAssert(CloudConnectUtilitiesError.ActiveDirectoryNameMustBeGiven, !string.IsNullOrWhiteSpace(siteInfo.ActiveDirectoryName));
            Debugging.AlwaysAssert(CloudConnectUtilitiesError.GridNameMustBeGiven, !string.IsNullOrWhiteSpace(siteInfo.GridName));

            XElement restrictionXMLElement = restrictions.ToXml();
            string signature = CreateSignature(saltData, restrictionXMLElement, siteInfo.SiteKey);
            // InternalGetLicenseState reads this back through the paths /License/Restriction and
            // /License/Signature.
            var rv = new XDocument(new XElement("License", restrictionXMLElement, new XElement("Signature", signature)));
            return rv;
        }

        internal static LicenseOperationState InternalGetLicenseState(SiteLicenseInfo siteInfo, string licenseBlob, IDictionary<LicenseType, byte[]> saltData, bool useLiveDomain)
        {
            var rv = new LicenseOperationState();
            // A null or empty blob returns a fresh state with no status assigned and no License.
            if (string.IsNullOrEmpty(licenseBlob))
            {
                return rv;
            }

            string siteKey = null;
            string signature;
            XElement rawLicense;
            // A parse error, a missing Signature element (its Value read throws), or a failure in
            // the LicenseInfo constructor all give LicenseCorrupted.
            try
            {
                var restrictionXMLElement = XDocument.Parse(licenseBlob);
                rawLicense = restrictionXMLElement.XPathSelectElement("/License/Restriction");
                signature = restrictionXMLElement.XPathSelectElement("/License/Signature").Value;
                rv.License = new LicenseInfo(rawLicense);
            }
            catch
            {
                rv.Status = LicenseStatus.LicenseCorrupted;
                return rv;
            }
            // In live mode the license's DomainName chooses the key. The literal "NetBiosUuid",
            // compared case-insensitively, selects this machine's BIOS UUID, and any other value
            // is looked up as a domain whose GUID string is used. A lookup failure reports
            // LicenseCannotBeVerified, which is kept apart from LicenseCorrupted.
            if (useLiveDomain)
            {
                try
                {
                    if(rv.License.DomainName.EqualsInvariantIgnoreCase("NetBiosUuid"))
                    {
                        siteKey = SystemInformationClassFactory.GetSystemInformation().GetBiosUuid();
                    }
                    else
                    {
                        var domainInformation1 = ActiveDirectorySet.GetDomainInfo(rv.License.DomainName);
                        siteKey = domainInformation1.DomainGuid.ToString();
                    }
                }
                catch
                {
                    rv.Status = LicenseStatus.LicenseCannotBeVerified;
                    return rv;
                }
            }
            else
            {
                siteKey = siteInfo.SiteKey;
            }

            // The salt is chosen by the license's own type. A type missing from the dictionary
            // throws KeyNotFoundException, which is not caught here.
            var sig = CreateSignature(saltData[rv.License.LicenseType], rawLicense, siteKey);
            if (string.IsNullOrEmpty(sig) || signature != sig)
            {
                rv.Status = LicenseStatus.LicenseCorrupted;
                return rv;
            }

            // Positive means time left and negative means expired. For example, an expiration ten
            // days ahead gives about ten days.
            var licenseInDays = rv.License.ExpirationDate - DateTime.UtcNow;

            // Checks run in a fixed order: grid name, demo limits, test limit, expiry, then
            // product, and the first failure wins. For example, an expired license with the wrong
            // grid name reports LicenseInvalidGridName.
            if (!siteInfo.GridName.EqualsInvariantIgnoreCase(rv.License.XAPDataGridName))
            {
                rv.Status = LicenseStatus.LicenseInvalidGridName;
                return rv;
            }

            if (rv.License.LicenseType == LicenseType.Demo)
            {
                // For example, a demo expiring 61 days ahead fails this check, while one 59 days
                // ahead passes.
                if (licenseInDays > TimeSpan.FromDays(MAX_NUMBER_OF_DAYS_FOR_DEMO_LICENSE))
                {
                    rv.Status = LicenseStatus.LicenseInvalidDemoExpired;
                    return rv;
                }

                if (rv.License.NumberOfSessionsAllowed > MAX_NUMBER_OF_SESSION_FOR_DEMO_LICENSE)
                {
                    rv.Status = LicenseStatus.LicenseInvalidDemoMaxSessions;
                    return rv;
                }

            }

            if (rv.License.LicenseType == LicenseType.Test && licenseInDays > TimeSpan.FromDays(MAX_NUMBER_OF_DAYS_FOR_TEST_LICENSE))
            {
                rv.Status = LicenseStatus.LicenseInvalidTestExpiration;
                return rv;
            }

            if (licenseInDays < TimeSpan.Zero)
            {
                rv.Status = LicenseStatus.LicenseExpired;
                return rv;
            }

            // Unlike the grid name, the product name is compared with a case-sensitive ordinal !=.
            if (siteInfo.ProductName != rv.License.ProductName)
            {
                rv.Status = LicenseStatus.LicenseInvalidProduct;
                return rv;
            }

            rv.Status = LicenseStatus.LicenseValid;
            return rv;
        }

        /// <summary>
        /// The license is parsed twice, once here and again in InternalGetLicenseState. The salt is
        /// stored only under the parsed type, so the lookup there always finds it. A null or empty
        /// blob makes Parse throw here, giving LicenseCorrupted instead of the blank state
        /// InternalGetLicenseState would return.
        /// </summary>
        public static LicenseOperationState Validate(string licenseBlob, XDocument siteInfoXml, byte[] salt, bool useLiveDomain)
        {
            var rv = new LicenseOperationState();
            // This runs outside the try, so a failure in FromXml propagates to the caller.
            var siteInfo = SiteLicenseInfo.FromXml(siteInfoXml);
            {
                try
                {
                    var rawLicense = XDocument.Parse(licenseBlob).XPathSelectElement("/License/Restriction");
                    rv.License = new LicenseInfo(rawLicense);
                }
                catch
                {
                    rv.Status = LicenseStatus.LicenseCorrupted;
                    return rv;
                }
            }

            var dict = new Dictionary<LicenseType, byte[]>();
            dict[rv.License.LicenseType] = salt;

            return InternalGetLicenseState(siteInfo, licenseBlob, dict, useLiveDomain);
        }
    }
}
