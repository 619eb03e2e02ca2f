/*
 * Defines the serializable data shapes for report and query definitions, plus two static sets of
 * text descriptors. UiQueryDefinitions is the root container: it holds an ordered list of
 * categories and three string-keyed dictionaries of reports, parameters and column formats.
 * Categories and reports refer to other entries only through plain id strings, and nothing here
 * checks that those ids exist as dictionary keys. The two static classes create one
 * LogMessageDescriptorNoArgs per public field, and each field's key is its class name, a dot and
 * the field name. Apart from a constructor and one ToString override, these types carry no
 * behaviour.
 */
using System;
using System.Collections.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
	/// <summary>
	/// Root object of the definitions; it is the only type here whose collections start out
	/// non-null.
	/// </summary>
	[Serializable]
	[Utilities.Generic.RequiresBackwardCompatibility]
	public class UiQueryDefinitions
	{
		/// <summary>
		/// A List keeps the order in which categories were added, so readers get them back in that
		/// same order.
		/// </summary>
		public List<UiReportCategory> Categories { get; set; }
		/// <summary>
		/// Keyed by string with the default comparer, so lookups are ordinal and case-sensitive:
		/// "Sales" and "sales" are two different keys. Calling Add with an existing key throws,
		/// while the indexer silently overwrites the old entry.
		/// </summary>
		public Dictionary<string, UiReportDefinition> Reports { get; set; }
		/// <summary>
		/// Same keying rules as Reports; the ids listed in UiReportDefinition.Parameters are plain
		/// strings and are not checked against these keys.
		/// </summary>
		public Dictionary<string, UiParameterDefinition> Parameters { get; set; }
		/// <summary>
		/// Holds the column formats under string keys; each UiColoumnFormat also carries its own
		/// Regexp value.
		/// </summary>
		public Dictionary<string, UiColoumnFormat> ColoumnFormats { get; set; }

		/// <summary>
		/// Starts all four collections empty so a new instance can be filled without null checks.
		/// The setters are public, though, so a caller or serializer can still replace any of them
		/// with null later.
		/// </summary>
		public UiQueryDefinitions()
		{
			Categories = new List<UiReportCategory>();
			Reports = new Dictionary<string, UiReportDefinition>();
			Parameters = new Dictionary<string, UiParameterDefinition>();
			ColoumnFormats = new Dictionary<string, UiColoumnFormat>();
		}
	}

	/// <summary>
	/// Has no constructor, so ReportIds stays null until something assigns it.
	/// </summary>
	[Serializable]
	[Utilities.Generic.RequiresBackwardCompatibility]
	public class UiReportCategory
	{
		public string Label { get; set; }
		/// <summary>
		/// Plain id strings; a category can list an id that has no entry in Reports, and the same
		/// id can appear twice.
		/// </summary>
		public List<string> ReportIds { get; set; }
	}

	/// <summary>
	/// Describes one report; Parameters and the string fields are null until assigned.
	/// </summary>
	[Serializable]
	[Utilities.Generic.RequiresBackwardCompatibility]
	public class UiReportDefinition
	{
		/// <summary>
		/// Stored separately from the key under which the report sits in
		/// UiQueryDefinitions.Reports, and nothing keeps the two equal.
		/// </summary>
		public string ReportId { get; set; }
		public string Label { get; set; }
		/// <summary>
		/// Parameter ids as strings, null by default, with no link checked against
		/// UiQueryDefinitions.Parameters.
		/// </summary>
		public List<string> Parameters { get; set; }
		/// <summary>
		/// A bool, so it is false unless set, which leaves reports shown by default.
		/// </summary>
		public bool HiddenInReportView { get; set; }
		public string Description { get; set; }

		/// <summary>
		/// Only stored here; no role check happens in this type, and it is null unless set.
		/// </summary>
		public string RequiredAdminRole { get; set; }

		/// <summary>
		/// Shows only ReportId, which keeps the text short in logs and debugger views.
		/// </summary>
		public override string ToString()
		{
			// For ReportId "sales" this gives "<UiReportDefinition sales>"; a null ReportId
			// renders as empty, giving "<UiReportDefinition >".
			return $"<UiReportDefinition {ReportId}>";
		}
	}

	/// <summary>
	/// Describes one report parameter; Choices is null until assigned.
	/// </summary>
	[Serializable]
	[Utilities.Generic.RequiresBackwardCompatibility]
	public class UiParameterDefinition
	{
		public string ParameterId { get; set; }
		public string Label { get; set; }
		/// <summary>
		/// A string, not a System.Type, and nothing here checks that Default or Choices match it.
		/// </summary>
		public string Type { get; set; }
		/// <summary>
		/// Typed as object so a value of any type fits; the same holds for each entry in Choices.
		/// </summary>
		public object Default { get; set; }
		public List<object> Choices { get; set; }
		/// <summary>
		/// Defaults to false, so a parameter is hidden unless a caller or serializer sets this
		/// field.
		/// </summary>
		public bool VisibleInUI { get; set; }
	}

	/// <summary>
	/// Formatting rule for report columns; every field is a plain value with no validation in this
	/// type.
	/// </summary>
	[Serializable]
	[Utilities.Generic.RequiresBackwardCompatibility]
	public class UiColoumnFormat
	{
		/// <summary>
		/// Kept as a raw string; it is neither compiled nor checked here, so an invalid pattern
		/// only surfaces wherever it is used.
		/// </summary>
		public string Regexp { get; set; }
		public string Label { get; set; }
		public string Constraint { get; set; }
		public string Format { get; set; }
		public string Alignment { get; set; }
		/// <summary>
		/// An int that defaults to 0 when not set.
		/// </summary>
		public int NumberLines { get; set; }
		/// <summary>
		/// Defaults to false.
		/// </summary>
		public bool Translate { get; set; }
		public string MessageId { get; set; }
		/// <summary>
		/// Param0 to Param2 are three fixed string slots rather than a list, so a fourth value has
		/// nowhere to go without adding a field.
		/// </summary>
		public string Param0 { get; set; }
		public string Param1 { get; set; }
		public string Param2 { get; set; }
	}

	/// <summary>
	/// Each field is built from the key "UiMenuTabLabels." plus its own field name, for example
	/// "UiMenuTabLabels.Reports". The fields are public static and not readonly, so any code can
	/// reassign them. Their initializers run before the first use of the class.
	/// </summary>
	[Utilities.Generic.LogMessageDescriptors]
	public static class UiMenuTabLabels
	{
		/// <summary>
		/// The key string repeats the field name by hand, so renaming the field does not rename the
		/// key.
		/// </summary>
		public static Utilities.Generic.LogMessageDescriptorNoArgs DashBoard = new Utilities.Generic.LogMessageDescriptorNoArgs("UiMenuTabLabels.DashBoard");
		public static Utilities.Generic.LogMessageDescriptorNoArgs Reports = new Utilities.Generic.LogMessageDescriptorNoArgs("UiMenuTabLabels.Reports");
		public static Utilities.Generic.LogMessageDescriptorNoArgs Alerts = new Utilities.Generic.LogMessageDescriptorNoArgs("UiMenuTabLabels.Alerts");
		public static Utilities.Generic.LogMessageDescriptorNoArgs Resources = new Utilities.Generic.LogMessageDescriptorNoArgs("UiMenuTabLabels.Resources");
		public static Utilities.Generic.LogMessageDescriptorNoArgs ResourcesAppsAndDesktops = new Utilities.Generic.LogMessageDescriptorNoArgs("UiMenuTabLabels.ResourcesAppsAndDesktops");
		public static Utilities.Generic.LogMessageDescriptorNoArgs ResourcesGroups = new Utilities.Generic.LogMessageDescriptorNoArgs("UiMenuTabLabels.ResourcesGroups");
		public static Utilities.Generic.LogMessageDescriptorNoArgs ResourcesPlatforms = new Utilities.Generic.LogMessageDescriptorNoArgs("UiMenuTabLabels.ResourcesPlatforms");
		public static Utilities.Generic.LogMessageDescriptorNoArgs Users = new Utilities.Generic.LogMessageDescriptorNoArgs("UiMenuTabLabels.Users");
		public static Utilities.Generic.LogMessageDescriptorNoArgs Settings = new Utilities.Generic.LogMessageDescriptorNoArgs("UiMenuTabLabels.Settings");
		public static Utilities.Generic.LogMessageDescriptorNoArgs Administration = new Utilities.Generic.LogMessageDescriptorNoArgs("UiMenuTabLabels.Administration");
		public static Utilities.Generic.LogMessageDescriptorNoArgs Configuration = new Utilities.Generic.LogMessageDescriptorNoArgs("UiMenuTabLabels.Configuration");
		public static Utilities.Generic.LogMessageDescriptorNoArgs Network = new Utilities.Generic.LogMessageDescriptorNoArgs("UiMenuTabLabels.Network");
		public static Utilities.Generic.LogMessageDescriptorNoArgs TerminalServers = new Utilities.Generic.LogMessageDescriptorNoArgs("UiMenuTabLabels.TerminalServers");

		/// <summary> Tree Items </summary>

		public static Utilities.Generic.LogMessageDescriptorNoArgs NetworkCloudConnect = new Utilities.Generic.LogMessageDescriptorNoArgs("UiMenuTabLabels.NetworkCloudConnect");
		/// <summary>
		/// Follows the same key pattern as the top-level entries above.
		/// </summary>
		public static Utilities.Generic.LogMessageDescriptorNoArgs NetworkRemoteHosts = new Utilities.Generic.LogMessageDescriptorNoArgs("UiMenuTabLabels.NetworkRemoteHosts");
		public static Utilities.Generic.LogMessageDescriptorNoArgs NetworkRemoteGroups = new Utilities.Generic.LogMessageDescriptorNoArgs("UiMenuTabLabels.NetworkRemoteGroups");
		/// <summary>
		/// Pairs with the TerminalServersCommonRequiredPermissions key in UiDelegatedAdmin.
		/// </summary>
		public static Utilities.Generic.LogMessageDescriptorNoArgs TerminalServersCommon = new Utilities.Generic.LogMessageDescriptorNoArgs("UiMenuTabLabels.TerminalServersCommon");
		public static Utilities.Generic.LogMessageDescriptorNoArgs ConnectServers = new Utilities.Generic.LogMessageDescriptorNoArgs("UiMenuTabLabels.ConnectServers");
		public static Utilities.Generic.LogMessageDescriptorNoArgs Authentication = new Utilities.Generic.LogMessageDescriptorNoArgs("UiMenuTabLabels.Authentication");
		public static Utilities.Generic.LogMessageDescriptorNoArgs AuthenticationADList = new Utilities.Generic.LogMessageDescriptorNoArgs("UiMenuTabLabels.AuthenticationADList");
		public static Utilities.Generic.LogMessageDescriptorNoArgs AuthenticationAdminUsers = new Utilities.Generic.LogMessageDescriptorNoArgs("UiMenuTabLabels.AuthenticationAdminUsers");
		public static Utilities.Generic.LogMessageDescriptorNoArgs Authentication2Factor = new Utilities.Generic.LogMessageDescriptorNoArgs("UiMenuTabLabels.Authentication2Factor");
		/// <summary>
		/// Configuration sub-entries all use the "UiMenuTabLabels.Configuration" prefix in both the
		/// field name and the key.
		/// </summary>
		public static Utilities.Generic.LogMessageDescriptorNoArgs ConfigurationLicense = new Utilities.Generic.LogMessageDescriptorNoArgs("UiMenuTabLabels.ConfigurationLicense");
		public static Utilities.Generic.LogMessageDescriptorNoArgs ConfigurationLoggingConfiguration = new Utilities.Generic.LogMessageDescriptorNoArgs("UiMenuTabLabels.ConfigurationLoggingConfiguration");
		public static Utilities.Generic.LogMessageDescriptorNoArgs ConfigurationSystemSettingPropertySheet = new Utilities.Generic.LogMessageDescriptorNoArgs("UiMenuTabLabels.ConfigurationSystemSettingPropertySheet");
		public static Utilities.Generic.LogMessageDescriptorNoArgs ConfigurationGridManagement = new Utilities.Generic.LogMessageDescriptorNoArgs("UiMenuTabLabels.ConfigurationGridManagement");
		public static Utilities.Generic.LogMessageDescriptorNoArgs ConfigurationResourceBindingDefaults = new Utilities.Generic.LogMessageDescriptorNoArgs("UiMenuTabLabels.ConfigurationResourceBindingDefaults");
		public static Utilities.Generic.LogMessageDescriptorNoArgs ConfigurationConnectionDefaults = new Utilities.Generic.LogMessageDescriptorNoArgs("UiMenuTabLabels.ConfigurationConnectionDefaults");
		public static Utilities.Generic.LogMessageDescriptorNoArgs ConfigurationSystemConfigDefaults = new Utilities.Generic.LogMessageDescriptorNoArgs("UiMenuTabLabels.ConfigurationSystemConfigDefaults");

		/// <summary>
		/// The Tenant entries form one group that shares the "Tenant" prefix in both field and key.
		/// </summary>
		public static Utilities.Generic.LogMessageDescriptorNoArgs TenantConfiguration = new Utilities.Generic.LogMessageDescriptorNoArgs("UiMenuTabLabels.TenantConfiguration");
		public static Utilities.Generic.LogMessageDescriptorNoArgs TenantAdvanced = new Utilities.Generic.LogMessageDescriptorNoArgs("UiMenuTabLabels.TenantAdvanced");
		public static Utilities.Generic.LogMessageDescriptorNoArgs TenantRequirements = new Utilities.Generic.LogMessageDescriptorNoArgs("UiMenuTabLabels.TenantRequirements");
		public static Utilities.Generic.LogMessageDescriptorNoArgs TenantSettings = new Utilities.Generic.LogMessageDescriptorNoArgs("UiMenuTabLabels.TenantSettings");

		public static Utilities.Generic.LogMessageDescriptorNoArgs SecondarySystemSettings = new Utilities.Generic.LogMessageDescriptorNoArgs("UiMenuTabLabels.SecondarySystemSettings");

		/// <summary>
		/// Same name as the UiDelegatedAdmin class below, but the key
		/// "UiMenuTabLabels.DelegatedAdmin" keeps the two apart.
		/// </summary>
		public static Utilities.Generic.LogMessageDescriptorNoArgs DelegatedAdmin = new Utilities.Generic.LogMessageDescriptorNoArgs("UiMenuTabLabels.DelegatedAdmin");
		public static Utilities.Generic.LogMessageDescriptorNoArgs Analytics = new Utilities.Generic.LogMessageDescriptorNoArgs("UiMenuTabLabels.Analytics");
	}

    /// <summary>
    /// Uses the same descriptor pattern as UiMenuTabLabels, with the key prefix "UiDelegatedAdmin."
    /// in place of "UiMenuTabLabels.".
    /// </summary>
    [Utilities.Generic.LogMessageDescriptors]
	public static class UiDelegatedAdmin
    {
		// UI entire strings set
		public static Utilities.Generic.LogMessageDescriptorNoArgs DelegatedAdminTitle = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.DelegatedAdminTitle");
		public static Utilities.Generic.LogMessageDescriptorNoArgs AddNewRoleTitle = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.AddNewRoleTitle");
		public static Utilities.Generic.LogMessageDescriptorNoArgs PropertiesLabel = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.PropertiesLabel");
		public static Utilities.Generic.LogMessageDescriptorNoArgs PropertiesTabLabel = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.PropertiesTabLabel");
		public static Utilities.Generic.LogMessageDescriptorNoArgs RoleDefinitionsTitle = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.RoleDefinitionsTitle");
		public static Utilities.Generic.LogMessageDescriptorNoArgs PrivilegesLabel = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.PrivilegesLabel");
		public static Utilities.Generic.LogMessageDescriptorNoArgs PrivilegesTabLabel = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.PrivilegesTabLabel");
		public static Utilities.Generic.LogMessageDescriptorNoArgs UsersLabel = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.UsersLabel");
		public static Utilities.Generic.LogMessageDescriptorNoArgs UsersTabLabel = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.UsersTabLabel");
		public static Utilities.Generic.LogMessageDescriptorNoArgs CreateAdminRole = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.CreateAdminRole");
		public static Utilities.Generic.LogMessageDescriptorNoArgs DeleteAdminRole = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.DeleteAdminRole");
		public static Utilities.Generic.LogMessageDescriptorNoArgs SearchLabel = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.SearchLabel");
		public static Utilities.Generic.LogMessageDescriptorNoArgs DeleteBtn = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.DeleteBtn");
		/// <summary>
		/// The key matches the field name "DeleteConfimation" character for character, so the
		/// spelling must stay identical in both places or the key changes.
		/// </summary>
		public static Utilities.Generic.LogMessageDescriptorNoArgs DeleteConfimation = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.DeleteConfimation");


		// Properties details strings set
		public static Utilities.Generic.LogMessageDescriptorNoArgs RoleName = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.RoleName");
		/// <summary>
		/// Tooltip keys sit next to the label they belong to, for example RoleName and
		/// RoleNameTooltip.
		/// </summary>
		public static Utilities.Generic.LogMessageDescriptorNoArgs RoleNameTooltip = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.RoleNameTooltip");
		public static Utilities.Generic.LogMessageDescriptorNoArgs RoleDescription = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.RoleDescription");
		public static Utilities.Generic.LogMessageDescriptorNoArgs RoleDescriptionTooltip = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.RoleDescriptionTooltip");


		// Privileges details strings
		public static Utilities.Generic.LogMessageDescriptorNoArgs Elements = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.Elements");
		// Ui select options
		public static Utilities.Generic.LogMessageDescriptorNoArgs NoPrivileges = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.NoPrivileges");
		/// <summary>
		/// Together with NoPrivileges and ReadWrite, this gives three option keys.
		/// </summary>
		public static Utilities.Generic.LogMessageDescriptorNoArgs ReadOnly = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.ReadOnly");
		public static Utilities.Generic.LogMessageDescriptorNoArgs ReadWrite = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.ReadWrite");
		// Ui TreeView elements
		public static Utilities.Generic.LogMessageDescriptorNoArgs DashBoardPrivilege = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.DashBoardPrivilege");
		/// <summary>
		/// Each privilege entry here has a counterpart in UiMenuTabLabels whose key is the same
		/// name without the "Privilege" suffix.
		/// </summary>
		public static Utilities.Generic.LogMessageDescriptorNoArgs ReportsPrivilege = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.ReportsPrivilege");
		public static Utilities.Generic.LogMessageDescriptorNoArgs ResourcesPrivilege = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.ResourcesPrivilege");
		public static Utilities.Generic.LogMessageDescriptorNoArgs UsersPrivilege = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.UsersPrivilege");
		public static Utilities.Generic.LogMessageDescriptorNoArgs ConfigurationPrivilege = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.ConfigurationPrivilege");
		public static Utilities.Generic.LogMessageDescriptorNoArgs NetworkCloudConnectPrivilege = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.NetworkCloudConnectPrivilege");
		public static Utilities.Generic.LogMessageDescriptorNoArgs NetworkRemoteHostsPrivilege = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.NetworkRemoteHostsPrivilege");
		public static Utilities.Generic.LogMessageDescriptorNoArgs ConnectServersPrivilege = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.ConnectServersPrivilege");
		public static Utilities.Generic.LogMessageDescriptorNoArgs TenantsPrivilege = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.TenantsPrivilege");


		// Admin role creation/editing validation strings set
		public static Utilities.Generic.LogMessageDescriptorNoArgs ErrorRoleNameEmpty = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.ErrorRoleNameEmpty");
		/// <summary>
		/// Together with ErrorRoleNameEmpty, this is one of the two validation message keys.
		/// </summary>
		public static Utilities.Generic.LogMessageDescriptorNoArgs ErrorRoleDescriptionEmpty = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.ErrorRoleDescriptionEmpty");

		/// <summary>
		/// Five RequiredPermissions keys, each named after a UiMenuTabLabels entry plus the suffix
		/// "RequiredPermissions".
		/// </summary>
		public static Utilities.Generic.LogMessageDescriptorNoArgs DashBoardRequiredPermissions = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.DashBoardRequiredPermissions");
		public static Utilities.Generic.LogMessageDescriptorNoArgs ResourcesGroupsRequiredPermissions = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.ResourcesGroupsRequiredPermissions");
		public static Utilities.Generic.LogMessageDescriptorNoArgs NetworkRemoteHostsRequiredPermissions = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.NetworkRemoteHostsRequiredPermissions");
		public static Utilities.Generic.LogMessageDescriptorNoArgs TerminalServersCommonRequiredPermissions = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.TerminalServersCommonRequiredPermissions");
		/// <summary>
		/// Last of the five RequiredPermissions keys; it follows the same naming pattern as the
		/// four before it.
		/// </summary>
		public static Utilities.Generic.LogMessageDescriptorNoArgs ConnectServersRequiredPermissions = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.ConnectServersRequiredPermissions");

		// Tooltip
		public static Utilities.Generic.LogMessageDescriptorNoArgs CurrentAdminRoleInListTooltip = new Utilities.Generic.LogMessageDescriptorNoArgs("UiDelegatedAdmin.CurrentAdminRoleInListTooltip");
	}
}
