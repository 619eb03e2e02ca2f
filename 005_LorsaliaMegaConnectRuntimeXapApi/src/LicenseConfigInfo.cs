using System;
using System.Linq;
using System.Linq.Expressions;
using Lorsalia.Utilities.Generic;
using System.Xml.Linq;



namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    public class LicenseConfigInfo
    {
        internal const string RestrictionXmlTag = "Restriction";
        internal const string GridNameXmlTag = "GridName";
        internal const string SiteLicenseInfoXmlTag = "SiteLicenseInfo";
        internal const string CreationDateUtcXmlTag = "CreationDateUtc";
        internal const string ProductNameXmlTag = "ProductName";
        internal const string SiteKeyXmlTag = "SiteKey";
        internal const string LicenseTypeXmlTag = "LicenseType";
        internal const string ActiveDirectoryNameXmlTag = "ActiveDirectoryName";
        internal const string ExpirationDateXmlTag = "ExpirationDate";
        internal const string NumberOfSessionsXmlTag = "NumberOfSessions";
        internal const string EditionTypeXmlTag = "EditionType";
        internal const string MaintenanceExpirationDateXmlTag = "MaintenanceExpirationDate";
        internal const string MechanismXmlTag = "Mechanism";

		public const string NumberTerminalServersTag = "NumberTerminalServers";
		public const string NumberWorkStationsTag = "NumberWorkStations";
		public const string NumberOfApplicationsXmlTag = "NumberOfApplications";
		public const string NumberOfTenantsXmlTag = "NumberOfTenants";

		internal const string Guid = "Id";

		internal string XmlTag;
		internal object[] DefaultValues;

		static LicenseConfigInfo Create(string tag, object[] defaultValues)
		{
			return new LicenseConfigInfo() {XmlTag = tag, DefaultValues = defaultValues};
		}

		internal static LicenseConfigInfo GetInfo(string tag)
		{
			return LicenseDefaults.First(x => x.XmlTag == tag);
		}

		public static object GetDefault(string tag, EditionType edition)
		{
			// The edition's integer value indexes DefaultValues, so every array must list one
			// value per edition in enum order. An edition value past the array's end throws
			// IndexOutOfRangeException, and an unknown tag makes First throw
			// InvalidOperationException.
			return LicenseDefaults.First(x => x.XmlTag == tag).DefaultValues[(int)edition];
		}

		internal static LicenseConfigInfo[] LicenseDefaults = new[]
		{
			Create(NumberTerminalServersTag, new object[]{Int32.MaxValue, 10}),
			Create(NumberWorkStationsTag, new object[] { Int32.MaxValue, 500 }),
			Create(NumberOfApplicationsXmlTag, new object[]{ Int32.MaxValue, 30 }),
			Create(NumberOfTenantsXmlTag, new object[]{ 1000, 3 }),
			Create(MechanismXmlTag, new object[]{ MechanismType.ConcurrentUser, MechanismType.ConcurrentUser }),
		};
	}

	[Serializable]
	[RequiresBackwardCompatibilityAttribute]
	public class SiteLicenseInfo
	{
		public string ActiveDirectoryName { get; set; }
        public string GridName { get; set; }
        public string SiteKey { get; set; }
        public DateTime CreationDate { get; set; }
        public string ProductName { get; set; } = DEFAULT_PRODUCT_NAME;

        public static string LORSALIA_CONNECT_PRODUCT_NAME = "LorsaliaConnect";

        /// <summary>
        /// Static initializers run in textual order, so this must stay below
        /// LORSALIA_CONNECT_PRODUCT_NAME or it would be null.
        /// </summary>
        public static string DEFAULT_PRODUCT_NAME = LORSALIA_CONNECT_PRODUCT_NAME;

        public XDocument ToXml()
        {
            return 
                new XDocument(
                    new XElement(
                        LicenseConfigInfo.SiteLicenseInfoXmlTag,
                        
                        new XElement(LicenseConfigInfo.ProductNameXmlTag, ProductName),
                        new XElement(LicenseConfigInfo.CreationDateUtcXmlTag, TimeUtilities.ToUtcString(CreationDate)),
                        new XElement(LicenseConfigInfo.ActiveDirectoryNameXmlTag, ActiveDirectoryName),
                        new XElement(LicenseConfigInfo.GridNameXmlTag, GridName),
                        new XElement(LicenseConfigInfo.SiteKeyXmlTag, SiteKey)
                    )
                );
        }

        static string GetTag(XDocument doc, string tag, string defaultValue = null)
        {
            // Descendants searches the whole document, so the first element with this name at any
            // depth wins.
            var el = doc.Descendants(tag).FirstOrDefault();
            // The fallback applies only when the element is absent. An empty element still returns
            // an empty string.
            if (el == null && defaultValue != null)
            {
                return defaultValue;
            }

            DebuggingNoTranslate.AlwaysAssert(el != null, "Missing <{0}>", tag);

            return el.Value;
        }

        public static SiteLicenseInfo FromXml(XDocument doc)
        {
            return new SiteLicenseInfo()
            {
                ActiveDirectoryName = GetTag(doc, LicenseConfigInfo.ActiveDirectoryNameXmlTag),
                GridName = GetTag(doc, LicenseConfigInfo.GridNameXmlTag),
                SiteKey = GetTag(doc, LicenseConfigInfo.SiteKeyXmlTag),
                CreationDate = TimeUtilities.FromUtcString(
                    GetTag(doc, LicenseConfigInfo.CreationDateUtcXmlTag)),
                ProductName = GetTag(doc, LicenseConfigInfo.ProductNameXmlTag, DEFAULT_PRODUCT_NAME)
            };
        }
    }


	[Serializable]
	[RequiresBackwardCompatibilityAttribute]
	public class LicenseOperationState
	{
		public LicenseStatus Status { get; set; }
		public LicenseInfo License { get; set; }
		/// <summary>
		/// Starts as unlicensed with a non-null License, so ToString and callers can use License
		/// before any operation sets it.
		/// </summary>
		public LicenseOperationState()
		{
			License = new LicenseInfo(LicenseType.Unknown);
			Status = LicenseStatus.LicenseUnlicensed;
		}
		public override string ToString()
		{
			return string.Format("<LicenseOperationState '{0}' '{1}'>", Status, License);
		}
	}

}
