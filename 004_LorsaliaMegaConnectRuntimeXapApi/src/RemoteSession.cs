/*
 * Defines three GigaSpaces space entities: a remote session record, a resource definition and a
 * resource group. RemoteSession holds caller-set identifiers and exposes read-only indexed values
 * (Host, Status, ConnectTime, LastLaunchRequestTime) that it derives from its nested SessionInfo
 * and LaunchInfos. ResourceDefinition and ResourceGroup carry tenant, version and property-set
 * containers, and each offers a field-by-field DeepCompare and an IfEnabled filter. ResourceGroup
 * also owns a list of binding groups, and stamps each one with an AdRule(...) formula string.
 * BuildActiveDirectoryRule writes that string, and TryParseActiveDirectoryRule reads it back into
 * its three parts.
 */
using Lorsalia.Utilities.Generic;
using GigaSpaces.Core.Metadata;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
  /// <summary>
  /// The space ID is supplied by the caller rather than generated, and EndUserId is the routing
  /// value, so all sessions of one end user share a partition.
  /// </summary>
  [Serializable]
  [SpaceClass]
  [RequiresBackwardCompatibility()]
  public class RemoteSession
  {
    [SpaceID(AutoGenerate = false)]
    public string RemoteSessionId { get; set; }

    /// <summary>
    /// Reporting false under SpacePersist keeps these session entries out of the persistent store,
    /// in contrast to the two definition classes below.
    /// </summary>
    [SpacePersist]
    public bool PersistNever { get { return false; } }


    [SpaceIndex(Type = SpaceIndexType.Extended)]
    public string TenantId { get; set; }

    public string RemoteAgentId { get; set; }

    [SpaceIndex(Type = SpaceIndexType.Extended)]
    public string RemoteHostId { get; set; }

    [SpaceRouting()]
    [SpaceIndex(Type = SpaceIndexType.Extended)]
    public string EndUserId { get; set; }

    [SpaceIndex(Type = SpaceIndexType.Extended)]
    public string EndUserSessionId { get; set; }


    public bool? CurrentlyUnparented { get; set; }

    public RdpSessionInfo SessionInfo { get; set; }

    /// <summary>
    /// Host, Status, ConnectTime and User have no setters; they change only when SessionInfo is
    /// replaced, and each yields null while SessionInfo is null.
    /// </summary>
    [SpaceIndex(Type = SpaceIndexType.Extended)]
    public string Host { get { return SessionInfo == null ? null : SessionInfo.Host; } }

    [SpaceIndex(Type = SpaceIndexType.Extended)]
    public WTS_CONNECTSTATE_CLASS? Status { get { return SessionInfo == null ? (WTS_CONNECTSTATE_CLASS?)null : SessionInfo.Status; } }

    [SpaceIndex(Type = SpaceIndexType.Ordered)]
    public DateTime? ConnectTime { get { return SessionInfo == null ? (DateTime?)null : SessionInfo.ConnectTime; } }

    public string User { get { return SessionInfo == null ? null : SessionInfo.User; } }

    public string EsgRemoteSessionId { get; set; }

    public bool? SuitableForSessionSharing { get; set; }

    public string EndUserFullName { get; set; }
    public string UserPrincipalName { get; set; }


    public List<ResourceLaunchInfo> LaunchInfos { get; set; }

    public EsgSessionInfo EsgSessionInfo { get; set; }

    /// <summary>
    /// Takes the latest creation time across all launch infos, e.g. entries at 10:00 and 10:05 give
    /// 10:05; it is null when LaunchInfos is null.
    /// </summary>
    [SpaceIndex(Type = SpaceIndexType.Ordered)]
    public DateTime? LastLaunchRequestTime { get { return LaunchInfos == null ? (DateTime?)null : LaunchInfos.Max(x => x.LaunchRequestCreationTime); } }

    public HostOsType? HostOsType { get; set; }
    public SessionShadowMode? OsSessionShadowSupportMode { get; set; }


    public override string ToString()
    {
      // Launch infos are joined one per line via ConcatenateToString; a null list formats as an
      // empty value.
      return string.Format("<RemoteSession RemoteSessionId={0}, TenantId='{1}', SessionInfo='{2}', User='{3}', LaunchInfos={4}>", RemoteSessionId, TenantId, SessionInfo, User, LaunchInfos == null ? (string)null : LaunchInfos.ConcatenateToString("\n"));
    }

    public string LicensedToResourceGroupId { get; set; }
  }

  /// <summary>
  /// Keyed and routed by the caller-supplied ResourceDefinitionId; Version is the space version
  /// used for optimistic locking, and PersistAlways marks the entry for persistent storage.
  /// </summary>
  [Serializable]
  [SpaceClass]
  [RequiresBackwardCompatibility()]
  public class ResourceDefinition : IDeepComparable
  {
    public const string INDEX_TENANT_ID = "IndexTenantId";

    [SpaceID(AutoGenerate = false)]
    [SpaceRouting()]
    public virtual string ResourceDefinitionId { get; set; }

    [SpaceVersion]
    public virtual int Version { get; set; }

    [SpacePersist]
    public virtual bool PersistAlways { get { return true; } }

    [SpaceIndex(Type = SpaceIndexType.Extended)]
    public virtual string TenantId { get; set; }

    public virtual ResourceType? ResourceType { get; set; }
    public virtual AppDisplayProperties DisplayProperties { get; set; }
    public virtual ConnectionProperties ConnectionProperties { get; set; }
    public virtual ResourceBindingProperties BindingProperties { get; set; }
    public virtual ConfigMetaData MetaData { get; set; }
    public virtual bool? InUse { get; set; }

    [SpaceIndex(Type = SpaceIndexType.Extended)]
    public virtual string DisplayName { get { return DisplayProperties == null ? (string)null : DisplayProperties.GetValue<string>(AppDisplayProperties.DisplayName); } }

    /// <summary>
    /// A lower-cased copy of DisplayName gets its own index so that name lookups can ignore case,
    /// e.g. "Payroll App" is stored as "payroll app"; ToLower uses the current culture.
    /// </summary>
    [SpaceIndex(Type = SpaceIndexType.Extended)]
    public string DisplayNameLC { get { return DisplayName == null ? (string)null : DisplayName.ToLower(); } }


    public virtual bool? IsReadyForChanges { get; set; }


    public override string ToString()
    {
      return string.Format("<ResourceDefinition ResourceDefinitionId {0}, Version {1}, TenantId {2}, DisplayName {3}, InUse {4}>", ResourceDefinitionId, Version, TenantId, DisplayName, InUse);
    }

    /// <summary>
    /// //Same as MemberwiseClone
    /// </summary>
    public virtual ResourceDefinition ShallowCopy()
    {
      // Property sets are reference fields, so the copy and the original share the same
      // ConnectionProperties and other containers, and calling ClearPasswords on the copy also
      // changes the original.
      return (ResourceDefinition)MemberwiseClone();
    }

    /// <summary>
    /// Extends the context variables with four resource-type flags, e.g. RdpApplication yields
    /// IsRdp=true, IsRdpApp=true, IsRdpDesktop=false and IsTE=false.
    /// </summary>
    public static IDictionary<string, object> AttributeEvaluationVariables(PropertySetDisplayContext context, ResourceType resourceType)
    {
      return PropertySetContextHelpers.AttributeEvaluationVariables(context, new Dictionary<string, object>
      {
        {"IsRdp", resourceType == XapApi.ResourceType.RdpDesktop || resourceType == XapApi.ResourceType.RdpApplication},
        {"IsRdpDesktop", resourceType == XapApi.ResourceType.RdpDesktop},
        {"IsRdpApp", resourceType == XapApi.ResourceType.RdpApplication},
        {"IsTE", resourceType == XapApi.ResourceType.TerminalEmulation}
      });
    }

    public IDictionary<string, object> AttributeEvaluationVariables(PropertySetDisplayContext context)
    {
      // A null ResourceType falls back to the enum's zero value through GetValueOrDefault.
      return AttributeEvaluationVariables(context, ResourceType.GetValueOrDefault());
    }


    [SpaceExclude()]
    public bool IsLinuxApp
    {
      // An RDP application counts as Linux when the program part of its AlternateShell command
      // line starts with "/", e.g. "/usr/bin/gedit". SpaceExclude keeps this value out of the
      // stored entry. Reading ConnectionProperties needs it to be non-null, but that read only
      // happens for RdpApplication because && short-circuits.
      get { return ResourceType == XapApi.ResourceType.RdpApplication && CommandLineParser.CommandLineProgram(ConnectionProperties.GetValue<string>(XapApi.ConnectionProperties.AlternateShell)).StartsWith("/"); }
    }


    [SpaceExclude()]
    public bool IsWindowsApp
    {
      // This is the complement of IsLinuxApp only for RdpApplication; every other resource type is
      // neither Windows nor Linux, e.g. "C:\app.exe" as an RdpApplication is Windows.
      get { return ResourceType == XapApi.ResourceType.RdpApplication && !CommandLineParser.CommandLineProgram(ConnectionProperties.GetValue<string>(XapApi.ConnectionProperties.AlternateShell)).StartsWith("/"); }
    }



    public virtual bool DeepCompare(object compareTo)
    {
      // The expected property count keeps this method in step with the class; a new property means
      // updating both the count and the comparisons below.
      DeepCompareUtils.AssertPropertyCount<ResourceDefinition>(this, 15); //Please maintain

      var other = compareTo as ResourceDefinition;
      // The identity check comes before the type check, so a definition compared with itself
      // returns true at once. Derived getters such as DisplayName and IsLinuxApp are not compared,
      // because they follow from the stored fields.
      if (this == compareTo)
        return DeepCompareUtils.Result(true);
      if (other == null)
        return DeepCompareUtils.Result(false);

      if (ResourceDefinitionId != other.ResourceDefinitionId)
        return DeepCompareUtils.Result(false);
      if (Version != other.Version)
        return DeepCompareUtils.Result(false);
      if (TenantId != other.TenantId)
        return DeepCompareUtils.Result(false);
      if (ResourceType != other.ResourceType)
        return DeepCompareUtils.Result(false);
      // Property sets are compared through DeepCompareUtils, not by reference, so two distinct but
      // equal containers match.
      if (!DeepCompareUtils.DeepCompare(DisplayProperties, other.DisplayProperties))
        return DeepCompareUtils.Result(false);
      if (!DeepCompareUtils.DeepCompare(ConnectionProperties, other.ConnectionProperties))
        return DeepCompareUtils.Result(false);
      if (!DeepCompareUtils.DeepCompare(BindingProperties, other.BindingProperties))
        return DeepCompareUtils.Result(false);
      if (!DeepCompareUtils.DeepCompare(MetaData, other.MetaData))
        return DeepCompareUtils.Result(false);
      if (InUse != other.InUse)
        return DeepCompareUtils.Result(false);

      return DeepCompareUtils.Result(true);
    }


    public ResourceDefinition IfEnabled()
    {
      // ?? binds tighter than ?:, so this reads (InUse ?? false) ? this : null; a null InUse
      // counts as disabled.
      return InUse ?? false ? this : null;
    }

    public System.Xml.Linq.XElement GenerateXml()
    {
      // The check expects ten writable members. The XML below writes five scalars plus four
      // property sets, so IsReadyForChanges is the member that gets no element. The property sets
      // appear in the order binding, connection, display, metadata.
      DebuggingNoTranslate.AlwaysAssert(ReflectionUtilities.GetNumberOfWritablePropertiesAndMembers(typeof(ResourceDefinition)) == 10, "Unexpected number of properties"); //update when properties added to the entity

      return new System.Xml.Linq.XElement("ResourceDefinition",
      new System.Xml.Linq.XElement("ResourceDefinitionId", ResourceDefinitionId),
      new System.Xml.Linq.XElement("Version", Version),
      new System.Xml.Linq.XElement("TenantId", TenantId),
      new System.Xml.Linq.XElement("InUse", InUse),
      new System.Xml.Linq.XElement("ResourceType", ResourceType),
      DatabaseUpgradePropertySetUtils.ToXml1(BindingProperties).Root,
      DatabaseUpgradePropertySetUtils.ToXml1(ConnectionProperties).Root,
      DatabaseUpgradePropertySetUtils.ToXml1(DisplayProperties).Root,
      DatabaseUpgradePropertySetUtils.ToXml1(MetaData).Root
      );
    }

    /// <summary>
    /// Does nothing when there are no connection properties; otherwise it overwrites the encoded
    /// custom password with an empty string rather than removing the entry.
    /// </summary>
    public void ClearPasswords()
    {
      if (ConnectionProperties == null)
        return;

      ConnectionProperties.SetValue(XapApi.ConnectionProperties.CustomPasswordEncoded, "");
    }
  }

  /// <summary>
  /// Keyed and routed by ResourceGroupId, with optimistic-locking Version and persistent storage
  /// like ResourceDefinition.
  /// </summary>
  [Serializable]
  [SpaceClass]
  [RequiresBackwardCompatibility()]
  public class ResourceGroup : IDeepComparable
  {

    [SpaceID(AutoGenerate = false)]
    [SpaceRouting()]
    public virtual string ResourceGroupId { get; set; }

    [SpaceVersion]
    public virtual int Version { get; set; }

    [SpaceIndex(Type = SpaceIndexType.Extended)]
    public virtual string TenantId { get; set; }

    public virtual AppDisplayProperties DisplayProperties { get; set; }
    public virtual ConnectionProperties ConnectionProperties { get; set; }
    public virtual ResourceBindingProperties BindingProperties { get; set; }


    [SpacePersist]
    public virtual bool PersistAlways { get { return true; } }

    /// <summary>
    /// StorageType.Objects together with the "[*]" path indexes every element of the list, so
    /// queries can find the groups that contain a given definition id.
    /// </summary>
    [SpaceProperty(StorageType = StorageType.Objects)]
    [SpaceIndex(Path = "[*]")]
    public virtual List<String> ResourceDefinitionIds { get; set; }

    public virtual List<String> RemoteHostGroupIds { get; set; }

    public virtual ResourceGroupMemberComputationMode? ResourceComputationMode { get; set; }

    public virtual string DisplayName { get { return DisplayProperties == null ? (string)null : DisplayProperties.GetValue<string>(AppDisplayProperties.DisplayName); } }
    /// <summary>
    /// Only the lower-cased name is indexed; DisplayName itself is a plain derived getter.
    /// </summary>
    [SpaceIndex(Type = SpaceIndexType.Extended)]
    public string DisplayNameLc { get { return DisplayName == null ? (string)null : DisplayName.ToLower(); } }

    public virtual List<BindingGroup> BindingGroups { get; set; }

    public virtual ConfigMetaData MetaData { get; set; }
    public virtual bool? InUse { get; set; }


    /// <summary>
    /// Returns the BindingGroup with the specified GroupId, if it doesn't exist, returns null
    /// </summary>
    public BindingGroup BindingGroup(string bindingGroupId)
    {
      // Find returns null when no id matches; BindingGroups must already be non-null.
      return BindingGroups.Find(b => b.BindingGroupId == bindingGroupId);
    }

    /// <summary>
    /// Creates a binding group with a fresh unique id and a property container linked to both this
    /// resource group and the new binding group. It stores the type, name, domain and id, attaches
    /// the rule formula for that type, and appends the group to BindingGroups, which must not be
    /// null.
    /// </summary>
    public BindingGroup AddBindingGroup(string name, BindingGroupType bindingGroupType, string activeDirectoryDomain, string activeDirectoryId, string customActiveDirectoryRule = null)
    {
      var bindingGroup = new BindingGroup();
      bindingGroup.BindingGroupId = StringUtilities.UniqueId();
      bindingGroup.GroupProperties = new BindingGroupProperties(InstanceLevelPropertySetNames.BindingGroupSettings, true, PropertySetContainerType.ResourceGroup, ResourceGroupId, PropertySetContainerType.BindingGroup, bindingGroup.BindingGroupId);

      // For All, a blank name becomes "Everyone" and any passed domain is dropped before it is
      // stored, so the null assertion below always passes for the domain. activeDirectoryId is
      // still required to be null.
      if (bindingGroupType == BindingGroupType.All)
      {
        if (name.IsNullOrWhiteSpace())
          name = "Everyone";
        activeDirectoryDomain = null;
      }

      bindingGroup.GroupProperties.SetValue(BindingGroupProperties.BindingGroupType, bindingGroupType);
      bindingGroup.GroupProperties.SetValue(BindingGroupProperties.DisplayName, name);
      bindingGroup.GroupProperties.SetValue(BindingGroupProperties.ActiveDirectoryDomain, activeDirectoryDomain);
      bindingGroup.GroupProperties.SetValue(BindingGroupProperties.ActiveDirectoryName, activeDirectoryId);

      // Every type except Custom derives its rule from the same three values, e.g. User with
      // domain "corp" and id "user@corp" gives "AdRule('User', 'corp', 'user@corp')". All of them
      // reject a custom rule.
      switch (bindingGroupType)
      {
        case BindingGroupType.All:
          DebuggingNoTranslate.AlwaysAssertArgNull(activeDirectoryDomain, "activeDirectoryDomain should not be set:{0}", activeDirectoryDomain);
          DebuggingNoTranslate.AlwaysAssertArgNull(activeDirectoryId, "username should not be set:{0}", activeDirectoryId);
          Debugging.AlwaysAssert(RuntimeClientServerInterfaceError.CustomActiveDirectoryRuleMustNotHaveAValue, String.IsNullOrWhiteSpace(customActiveDirectoryRule));
          bindingGroup.GroupProperties.SetValueFormula(BindingGroupProperties.ActiveDirectoryRule, BuildActiveDirectoryRule(bindingGroupType, activeDirectoryDomain, activeDirectoryId));
          break;
        case BindingGroupType.AllInDomain:
          DebuggingNoTranslate.AlwaysAssertArgNotNull(activeDirectoryDomain, "activeDirectoryDomain should be set");
          DebuggingNoTranslate.AlwaysAssertArgNull(activeDirectoryId, "username should not be set");
          Debugging.AlwaysAssert(RuntimeClientServerInterfaceError.CustomActiveDirectoryRuleMustNotHaveAValue, String.IsNullOrWhiteSpace(customActiveDirectoryRule));
          bindingGroup.GroupProperties.SetValueFormula(BindingGroupProperties.ActiveDirectoryRule, BuildActiveDirectoryRule(bindingGroupType, activeDirectoryDomain, activeDirectoryId));
          break;
        case BindingGroupType.User:
        case BindingGroupType.Group:
          DebuggingNoTranslate.AlwaysAssertArgNotNull(activeDirectoryDomain, "activeDirectoryDomain should be set");
          DebuggingNoTranslate.AlwaysAssertArgNotNull(activeDirectoryId, "username/groupName should be set");
          // Only User ids must be UPNs containing "@"; Group names carry no such check.
          DebuggingNoTranslate.AlwaysAssert(bindingGroupType != BindingGroupType.User || activeDirectoryId.Contains("@"), "username should be a UPN");
          Debugging.AlwaysAssert(RuntimeClientServerInterfaceError.CustomActiveDirectoryRuleMustNotHaveAValue, String.IsNullOrWhiteSpace(customActiveDirectoryRule));
          bindingGroup.GroupProperties.SetValueFormula(BindingGroupProperties.ActiveDirectoryRule, BuildActiveDirectoryRule(bindingGroupType, activeDirectoryDomain, activeDirectoryId));
          break;
        // Custom is the only type that requires a caller rule, and it stores that rule verbatim as
        // the formula.
        case BindingGroupType.Custom:
          DebuggingNoTranslate.AlwaysAssertArgNull(activeDirectoryDomain, "activeDirectoryDomain should not be set:{0}", activeDirectoryDomain);
          DebuggingNoTranslate.AlwaysAssertArgNull(activeDirectoryId, "username should not be set:{0}", activeDirectoryId);
          Debugging.AlwaysAssert(RuntimeClientServerInterfaceError.CustomActiveDirectoryRuleMustHaveAValue, !String.IsNullOrWhiteSpace(customActiveDirectoryRule));
          bindingGroup.GroupProperties.SetValueFormula(BindingGroupProperties.ActiveDirectoryRule, customActiveDirectoryRule);
          break;
        default:
          Debugging.AlwaysAssert(RuntimeClientServerInterfaceError.WeShouldHaveAReasonableValueForBindingGroupType, false, bindingGroupType);
          break;
      }

      BindingGroups.Add(bindingGroup);
      return bindingGroup;
    }

    /// <summary>
    /// Backslash-escapes each quote and backslash in the object name, so "O'Neil" becomes
    /// "O\'Neil". The domain is inserted unescaped. Null arguments format as empty text, so All
    /// with nulls gives "AdRule('All', '', '')".
    /// </summary>
    public static string BuildActiveDirectoryRule(BindingGroupType bindingGroupType, string activeDirectoryDomain, string adObjectName)
    {
      if (adObjectName != null)
      {
        adObjectName = System.Text.RegularExpressions.Regex.Replace(adObjectName, @"(['\\])", m =>
        {
          var cap = m.Groups[1].Value;
          return @"\" + cap;
        });
      }
      return String.Format("AdRule('{0}', '{1}', '{2}')", bindingGroupType, activeDirectoryDomain, adObjectName);
    }

    /// <summary>
    /// On any failure the outputs stay at null, null and Custom.
    /// </summary>
    public static bool TryParseActiveDirectoryRule(string adRule, out BindingGroupType bindingGroupType, out string activeDirectoryDomain, out string adObjectName)
    {
      activeDirectoryDomain = null;
      adObjectName = null;
      bindingGroupType = BindingGroupType.Custom;

      // The last group runs to the quote before the closing parenthesis, and the escapes added by
      // BuildActiveDirectoryRule are undone on the name below.
      var match = System.Text.RegularExpressions.Regex.Match(adRule, @"^\s*AdRule\s*[(]\s*'(.*?)'\s*,\s*'(.*?)'\s*,\s*'(.*?)'\s*[)]\s*$");
      if (!match.Success)
        return false;

      BindingGroupType bgType;
      // Only User, Group, AllInDomain and All are accepted; "Custom" or an unknown name returns
      // false. Enum.TryParse is case-sensitive here, and it also accepts numeric text, which is
      // then checked against those same four.
      if (!Enum.TryParse(match.Groups[1].Value, out bgType) ||
          !(bgType == BindingGroupType.User || bgType == BindingGroupType.Group || bgType == BindingGroupType.AllInDomain || bgType == BindingGroupType.All))
        return false;

      // EmptyAsNull maps empty parts back to null, so "AdRule('All', '', '')" round-trips to All,
      // null, null.
      activeDirectoryDomain = match.Groups[2].Value.EmptyAsNull();
      // Reverses the escaping, turning "O\'Neil" back into "O'Neil".
      adObjectName = System.Text.RegularExpressions.Regex.Replace(match.Groups[3].Value, @"\\(['\\])", "$1").EmptyAsNull();
      bindingGroupType = bgType;
      return true;
    }



    /// <summary>
    /// Unlike the lookup, which returns null for a missing id, removal of an unknown id throws a
    /// TranslationException naming both ids.
    /// </summary>
    public void RemoveBindingGroup(string bindingGroupId)
    {
      var bg = BindingGroup(bindingGroupId);
      if (bg != null)
        BindingGroups.Remove(bg);
      else
        throw new TranslationException(TranslatableMessage.Create(RuntimeClientServerInterfaceException.BindingGroupIdIsNotBoundToThisResourceGroupId, bindingGroupId, ResourceGroupId));
    }


    public override string ToString()
    {
      // Collections are shown as counts, and a null list counts as 0.
      return string.Format("<ResourceGroupId {0}, Version {1}, TenantId {2}, ResourceDefinitionIds {3}, RemoteHostGroupIds {4}, ResourceComputationMode {5}, DisplayName='{6}', BindingGroups {7}, PersistAlways{8}, InUse {9}>",
        ResourceGroupId, Version, TenantId, ResourceDefinitionIds == null ? 0 : ResourceDefinitionIds.Count, RemoteHostGroupIds == null ? 0 : RemoteHostGroupIds.Count, ResourceComputationMode, DisplayName, BindingGroups == null ? 0 : BindingGroups.Count,
        PersistAlways, InUse);
    }

    public virtual string ToStringShort()
    {
      return string.Format("<ResourceGroup {0}>", ResourceGroupId);
    }

    public virtual bool DeepCompare(object compareTo)
    {
      // Fifteen properties are expected here too; adding one means updating this count and the
      // comparisons below.
      DeepCompareUtils.AssertPropertyCount<ResourceGroup>(this, 15); //Please maintain

      var other = compareTo as ResourceGroup;
      if (this == compareTo)
        return DeepCompareUtils.Result(true);
      if (other == null)
        return DeepCompareUtils.Result(false);

      if (ResourceGroupId != other.ResourceGroupId)
        return DeepCompareUtils.Result(false);
      if (Version != other.Version)
        return DeepCompareUtils.Result(false);
      if (TenantId != other.TenantId)
        return DeepCompareUtils.Result(false);
      if (!DeepCompareUtils.DeepCompare(DisplayProperties, other.DisplayProperties))
        return DeepCompareUtils.Result(false);
      if (!DeepCompareUtils.DeepCompare(ConnectionProperties, other.ConnectionProperties))
        return DeepCompareUtils.Result(false);

      if (!DeepCompareUtils.DeepCompare(BindingProperties, other.BindingProperties))
        return DeepCompareUtils.Result(false);
      // The id lists and BindingGroups go through DeepCompareUtils, so their contents are
      // compared, not their references.
      if (!DeepCompareUtils.DeepCompare(ResourceDefinitionIds, other.ResourceDefinitionIds))
        return DeepCompareUtils.Result(false);
      if (!DeepCompareUtils.DeepCompare(RemoteHostGroupIds, other.RemoteHostGroupIds))
        return DeepCompareUtils.Result(false);
      if (ResourceComputationMode != other.ResourceComputationMode)
        return DeepCompareUtils.Result(false);
      if (!DeepCompareUtils.DeepCompare(BindingGroups, other.BindingGroups))
        return DeepCompareUtils.Result(false);
      if (!DeepCompareUtils.DeepCompare(MetaData, other.MetaData))
        return DeepCompareUtils.Result(false);
      if (InUse != other.InUse)
        return DeepCompareUtils.Result(false);

      return DeepCompareUtils.Result(true);
    }

    public ResourceGroup IfEnabled()
    {
      // A null InUse is treated as disabled and returns null, as in ResourceDefinition.IfEnabled.
      return InUse ?? false ? this : null;
    }
  }
}
