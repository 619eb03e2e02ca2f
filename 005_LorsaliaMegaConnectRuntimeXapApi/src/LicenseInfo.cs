using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Linq;
using Lorsalia.Utilities.Generic;
using System.Xml;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
	[Serializable]
	[RequiresBackwardCompatibility]
	public class LicenseInfo
	{
		/// <summary>
		/// Leaves ProductName, DomainName and the grid name null, and LicenseType, EditionType and
		/// Mechanism at their enum defaults.
		/// </summary>
		private LicenseInfo()
		{
			NumberOfSessionsAllowed = 0;
			ExpirationDate = DateTime.MinValue;
			Id = Utilities.Generic.StringUtilities.UniqueId();
		}

		public LicenseInfo(LicenseType tp)
		{
			LicenseType = tp;
			EditionType = EditionType.Professional;
			NumberOfSessionsAllowed = 0;
			ExpirationDate = DateTime.MinValue;
			Id = Utilities.Generic.StringUtilities.UniqueId();
		}

		public string Id { get; set; }
		public string ProductName { get; set; }

		public LicenseInfo(LicenseType tp,
			SiteLicenseInfo info, DateTime expiration, int numberSessions,
			EditionType editionTp, DateTime maintenanceDt,
			int? numberOfTerminalServers,
			int? numberOfWorkstations,
			int? numberOfApplications,
			int? numberOfTenants,
			MechanismType? mechanism)
		{
			Id = Utilities.Generic.StringUtilities.UniqueId();
			LicenseType = tp;
			EditionType = editionTp;
			XAPDataGridName = info.GridName;
			// An empty product name counts as missing and falls back to the default name. info
			// must not be null.
			ProductName = info.ProductName.EmptyAsNull() ?? SiteLicenseInfo.DEFAULT_PRODUCT_NAME;
			DomainName = info.ActiveDirectoryName;
			// Dates are kept in UTC. A DateTime of Unspecified kind is treated as local time and
			// shifted.
			ExpirationDate = expiration.ToUniversalTime();
			MaintenanceExpirationDate = maintenanceDt.ToUniversalTime();
			NumberOfSessionsAllowed = numberSessions;
			// Each null limit takes the default for the edition, so EditionType must be assigned
			// before these lines.
			NumberOfTerminalServers = numberOfTerminalServers ?? (int)LicenseConfigInfo.GetDefault("NumberTerminalServers", EditionType);
			NumberOfWorkstations = numberOfWorkstations ?? (int)LicenseConfigInfo.GetDefault("NumberWorkStations", EditionType);
			NumberOfApplications = numberOfApplications ?? (int)LicenseConfigInfo.GetDefault("NumberOfApplications", EditionType);
			NumberOfTenants = numberOfTenants ?? (int)LicenseConfigInfo.GetDefault("NumberOfTenants", EditionType);
			Mechanism = mechanism ?? (MechanismType)LicenseConfigInfo.GetDefault("Mechanism", EditionType);
		}

		public LicenseInfo(XElement elt)
		{
			// The root must be named Restriction. LicenseType and ExpirationDate are required: a
			// missing element throws a NullReferenceException, and an unknown enum name makes
			// Enum.Parse throw.
			Debugging.AlwaysAssert(RuntimeClientServerInterface2_Net4Error.ExpectedRestriction, elt.Name == "Restriction");
			LicenseType = (LicenseType)Enum.Parse(typeof(LicenseType), elt.Element("LicenseType").Value);
			XAPDataGridName = elt.XPathValue("GridName", (string)null);
			DomainName = elt.XPathValue("ActiveDirectoryName", (string)null);
			ExpirationDate = TimeUtilities.FromUtcString(elt.Element("ExpirationDate").Value);
			NumberOfSessionsAllowed = elt.XPathValueInt("NumberOfSessions", default(int?));
			ProductName = elt.XPathValue("ProductName", SiteLicenseInfo.DEFAULT_PRODUCT_NAME);
			// A missing Id reads as an empty string, not a new unique id.
			Id = elt.XPathValue("Id", "");
			// Read before the limits below because their defaults depend on the edition. It falls
			// back to Professional when absent.
			EditionType = (EditionType)Enum.Parse(typeof(EditionType), elt.XPathValue("EditionType", EditionType.Professional.ToString()));
			// A missing maintenance date takes the licence expiration date.
			MaintenanceExpirationDate = TimeUtilities.FromUtcString(elt.XPathValue("MaintenanceExpirationDate", TimeUtilities.ToUtcString(ExpirationDate)));
			NumberOfTerminalServers = elt.XPathValueInt("NumberTerminalServers", (int)LicenseConfigInfo.GetDefault("NumberTerminalServers", EditionType));
			NumberOfWorkstations = elt.XPathValueInt("NumberWorkStations", (int)LicenseConfigInfo.GetDefault("NumberWorkStations", EditionType));
			NumberOfApplications = elt.XPathValueInt("NumberOfApplications", (int)LicenseConfigInfo.GetDefault("NumberOfApplications", EditionType));
			NumberOfTenants = elt.XPathValueInt("NumberOfTenants", (int)LicenseConfigInfo.GetDefault("NumberOfTenants", EditionType));
			var mechanism = elt.XPathValue("Mechanism", LicenseConfigInfo.GetDefault("Mechanism", EditionType).ToString());
			Mechanism = (MechanismType)Enum.Parse(typeof(MechanismType), mechanism);
		}

		/// <summary>
		/// A limit is written only when it differs from its edition default, and the reader
		/// restores omitted limits from the same defaults. Changing a default therefore changes the
		/// limits of stored licences that omit it.
		/// </summary>
		public XElement ToXml()
		{
			return new XElement(
				"Restriction",
				new XElement("ProductName", ProductName),
				new XElement("LicenseType", LicenseType.ToString()),
				new XElement("EditionType", EditionType.ToString()),
				new XElement("Mechanism", Mechanism.ToString()),
				new XElement("GridName", XAPDataGridName),
				new XElement("ActiveDirectoryName", DomainName),
				new XElement("ExpirationDate", TimeUtilities.ToUtcString(ExpirationDate)),
				new XElement("MaintenanceExpirationDate", TimeUtilities.ToUtcString(MaintenanceExpirationDate)),
				new XElement("NumberOfSessions", NumberOfSessionsAllowed),
				new XElement("Id", Id.ToString()),
				(NumberOfTerminalServers != (int)LicenseConfigInfo.GetDefault("NumberTerminalServers", EditionType)) ? new XElement("NumberTerminalServers", NumberOfTerminalServers) : null,
				(NumberOfWorkstations != (int)LicenseConfigInfo.GetDefault("NumberWorkStations", EditionType)) ? new XElement("NumberWorkStations", NumberOfWorkstations) : null,
				(NumberOfApplications != (int)LicenseConfigInfo.GetDefault("NumberOfApplications", EditionType)) ? new XElement("NumberOfApplications", NumberOfApplications) : null,
				(NumberOfTenants != (int)LicenseConfigInfo.GetDefault("NumberOfTenants", EditionType)) ? new XElement("NumberOfTenants", NumberOfTenants) : null);

		}

		/// <summary>
		/// Enabled for every edition.
		/// </summary>
		public bool IsLaunchAnalysisEnabled => true;

		public bool IsMyDesktopEnabled => EditionType == EditionType.Enterprise;

		public bool IsSessionShadowEnabled => EditionType == EditionType.Enterprise;

		public bool IsSsoEnabled => EditionType == EditionType.Enterprise;

		public bool IsDelegatedAdminEnabled => EditionType == EditionType.Enterprise;

		public bool IsLorsaliaTeamEnabled => EditionType == EditionType.Enterprise;

		public int NumberOfSessionsAllowed { get; set; }
		public DateTime ExpirationDate { get; set; }
		public string DomainName { get; set; }
		public string XAPDataGridName { get; set; }
		public LicenseType LicenseType { get; set; }
		public MechanismType Mechanism { get; set; }
		public EditionType EditionType { get; set; }
		public DateTime MaintenanceExpirationDate { get; set; }
		public int NumberOfTerminalServers { get; set; }
		public int NumberOfWorkstations { get; set; }
		public int NumberOfApplications { get; set; }
		public int NumberOfTenants { get; set; }

		public override string ToString() => $"<LicenseInfo '{NumberOfSessionsAllowed}' '{ExpirationDate}' '{DomainName}' '{XAPDataGridName}' '{LicenseType}'>";
	}
}
