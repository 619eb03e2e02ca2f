/*
 * Holds a settings type that parses and renders URL service-point filters as XML, plus an end-user
 * session log entry and a session end entry. UrlServicePointsFilterCustomType reads each UrlFilter
 * element into a path regex with a list of root-only URIs. It writes the same element names back,
 * so Render output parses again. The log entries copy their data in constructors and compare field
 * by field in DeepCompare, which first checks that the property count matches the fields it
 * compares.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Lorsalia.Utilities.Generic;
using GigaSpaces.Core.Metadata;
using Lorsalia.CloudConnect.Utilities;
using static Lorsalia.CloudConnect.Utilities.XapConnectionOptions;
using NHibernate.Engine;
using NHibernate.SqlTypes;
using NHibernate.Type;
using NHibernate;
using NHibernate.UserTypes;
using System.Runtime.Serialization.Formatters.Binary;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;


namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility]
    public class UrlServicePointsFilterCustomType : SimpleTypeInfo<UrlServicePointsFilter>
    {
        /// <summary>
        /// A single shared instance; the private constructor stops other code from creating more.
        /// </summary>
        public static readonly PropertySetTypeInfo CustomType = new UrlServicePointsFilterCustomType();
        private UrlServicePointsFilterCustomType() : base(null, null) { }
        public override object Parse(string value)
        {
            UrlServicePointsFilter res = new UrlServicePointsFilter();
            // Null or empty input gives an empty filter rather than an XML parse error.
            if (!string.IsNullOrEmpty(value))
            {
                var doc = XDocument.Parse(value);
                // Descendants finds UrlFilter elements at any depth, so the root element's name is
                // not checked.
                var infolist = doc.Descendants("UrlFilter");
                foreach (XElement info in infolist)
                {
                    // A UrlFilter lacking this child makes .Element return null and .Value throw;
                    // an empty pattern just skips the filter.
                    string urlPattern = info.Element("UrlPathRegExp").Value;
                    if (string.IsNullOrEmpty(urlPattern))
                    {
                        continue;
                    }
                    string[] strS = info.Element("UrlServicePoints").Value.Split(';');
                    List<Uri> urlS = new List<Uri>();
                    foreach (string pointStr in strS)
                    {
                        // Empty pieces from a leading, trailing or doubled ';' are skipped.
                        if (string.IsNullOrEmpty(pointStr))
                        {
                            continue;
                        }
                        // A malformed address throws UriFormatException from the Uri constructor.
                        Uri s = new Uri(pointStr);
                        DebuggingNoTranslate.AlwaysAssert(s.Segments.Count() == 1 && s.Segments[0] == "/", "Access Point '{0}' must be of the form http[s]://host[:port]/", pointStr);
                        urlS.Add(s);
                    }
                    // A filter with no usable service points is dropped.
                    if (urlS.Any())
                    {
                        res.UrlFilters.Add(new UrlFilter
                        {
                            UrlPathRegExp = urlPattern,
                            UrlServicePointsStr = string.Join(";", urlS),
                            UrlServicePoints = urlS
                        });
                    }
                }
            }
            return res;
        }
        public static XElement ToXml(UrlServicePointsFilter list)
        {
            // The child names come from nameof and equal the literals Parse reads, which keeps the
            // round trip intact. The service points are written from UrlServicePointsStr, not from
            // the Uri list.
            return new XElement(nameof(UrlServicePointsFilter), list.UrlFilters.Select(
                info =>
                new XElement("UrlFilter",
                        new XElement(nameof(UrlFilter.UrlPathRegExp), info.UrlPathRegExp),
                        new XElement(nameof(UrlFilter.UrlServicePoints), info.UrlServicePointsStr))));
        }
        public override string Render(object value) => ToXml((UrlServicePointsFilter)value).ToString();

        public override object DeepCopy(object val)
        {
            return DeepCopyWithSerialization(val);
        }
    }

    [Serializable]
    [RequiresBackwardCompatibility]

    public class EndUserSessionLogEntry : LogMessageInitial
    {
        public EndUserSessionLogEntry()
        {
        }

        /// <summary>
        /// authenticationInfo and portalInfo must be non-null. esgInfo may be null, which leaves
        /// ViaEsg false and StandaloneServerId null.
        /// </summary>
        public EndUserSessionLogEntry(string endUserSessionId, string srcIp, string xForwardedFor, 
            AuthenticationInfo authenticationInfo, PortalClientInfo portalInfo,
            EsgConnectionInfo esgInfo) : base(PriorityLevel.Info, "End User Mgmt")
        {
            EndUserId = authenticationInfo.EndUserId;
            // Asserts a user id under 100 characters and a session id of exactly 36.
            DebuggingNoTranslate.AlwaysAssert(EndUserId.Length < 100);
            EndUserSessionId = endUserSessionId;
            DebuggingNoTranslate.AlwaysAssert(endUserSessionId.Length == 36);
            SourceMachineIp = srcIp;
            if (esgInfo != null)
            {
                StandaloneServerId = esgInfo.StandaloneServerId;
                ViaEsg = true;
            }
            PortalType = portalInfo.PortalType.ToString();
            // Missing portal strings are stored as empty strings, while srcIp and xForwardedFor
            // are kept as given, null included.
            PortalVersion = portalInfo.PortalVersion ?? "";
            OperatingSystemDescription = portalInfo.OSName ?? "";
            PortalDescription = portalInfo.PortalDescription ?? "";
            TenantId = authenticationInfo.TenantId;
            XForwardedFor = xForwardedFor;
            AuthenticationAlgorithm = authenticationInfo.AuthenticationAlgorithm.ToString();
        }

        public virtual string EndUserId { get; set; }
        public virtual string TenantId { get; set; }

        public virtual string EndUserSessionId { get; set; }
        public virtual string SourceMachineIp { get; set; }
        public virtual string XForwardedFor { get; set; }
        public virtual string PortalType { get; set; }
        public virtual string PortalVersion { get; set; }
        public virtual string PortalDescription { get; set; }
        public virtual string OperatingSystemDescription { get; set; }

        public virtual bool ViaEsg { get; set; }
        public virtual string StandaloneServerId {get;set;}
        public virtual string AuthenticationAlgorithm { get; set; }

        public override string ToString() => $"<{nameof(EndUserSessionLogEntry)} EventId {EventId}, {nameof(EndUserSessionId)} {EndUserSessionId}";
        public override bool DeepCompare(object compareTo)
        {
            // The 12 are this class's own properties, all compared below; adding one means raising
            // this count and adding a comparison.
            DeepCompareUtils.AssertPropertyCount(this, CcLoggingBase.CcLoggingBaseMembers + 12);
            EndUserSessionLogEntry other = compareTo as EndUserSessionLogEntry;
            if (this == compareTo)
            {
                return true;
            }
            else if (other == null)
            {
                // A null argument or one of another type compares unequal.
                return false;
            }
            else
            {
                return DeepCompareUtils.Result(
                    EndUserId == other.EndUserId &&
                    TenantId == other.TenantId &&
                    EndUserSessionId == other.EndUserSessionId &&
                    SourceMachineIp == other.SourceMachineIp &&
                    XForwardedFor == other.XForwardedFor &&
                    PortalType == other.PortalType &&
                    PortalVersion == other.PortalVersion &&
                    PortalDescription == other.PortalDescription &&
                    OperatingSystemDescription == other.OperatingSystemDescription &&
                    ViaEsg == other.ViaEsg &&
                    StandaloneServerId == other.StandaloneServerId &&
                    AuthenticationAlgorithm == other.AuthenticationAlgorithm &&
                    base.DeepCompare(other));
            }
        }
    }


    [Serializable]
    [RequiresBackwardCompatibility]

    public class SessionEndEntry : LogMessageInitial
    {
        public virtual DateTime? SessionEndTime { get; set; }
        public virtual SessionEndReason? SessionEndReason { get; set; }

        public SessionEndEntry()
        {
        }
        public SessionEndEntry(string logRequestId, SessionEndReason reason) : base(PriorityLevel.Info, "End User Mgmt")
        {
            EventId = logRequestId;
            // The end time is stamped at construction in UTC, and the log request id becomes the
            // EventId.
            SessionEndTime = DateTime.UtcNow;
            SessionEndReason = reason;
        }

        public override string ToString() => $"<{nameof(SessionEndEntry)} {SessionEndTime} {SessionEndReason} {EventId}>";

        public override bool DeepCompare(object compareTo)
        {
            // The 2 are SessionEndTime and SessionEndReason, both compared below with nullable ==,
            // so two null values count as equal.
            DeepCompareUtils.AssertPropertyCount(this, CcLoggingBase.CcLoggingBaseMembers + 2);
            SessionEndEntry other = compareTo as SessionEndEntry;
            if (this == compareTo)
            {
                return true;
            }
            else if (other == null)
            {
                return DeepCompareUtils.Result(false);
            }
            else
            {
                return DeepCompareUtils.Result(
                    SessionEndTime == other.SessionEndTime &&
                    SessionEndReason == other.SessionEndReason &&
                    base.DeepCompare(other));
            }
        }
    }
}
