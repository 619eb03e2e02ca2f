/*
 * Serializable summary types flatten RemoteSession and EndUserSession objects into plain fields.
 * GetUserListResult pairs one user's id, account and name with lists of both summary types. Each
 * summary's RequiredProjections names the source properties its copying constructor reads, so a
 * projected query that fetches at least those fields gives the constructor what it needs. The
 * parameterless constructors leave every property at its default.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using RemoteSessionProject = Lorsalia.MegaConnect.Runtime.XapApi.RemoteSession;
using EndUserSessionProject = Lorsalia.MegaConnect.Runtime.XapApi.EndUserSession;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility]
    public class RemoteSessionSummary
    {
        public string Host { get; set; }
        public HostOsType HostOsType { get; set; }
        /// <summary>
        /// Copied straight from RemoteSession.Status and kept nullable, so an unknown state stays
        /// null.
        /// </summary>
        public WTS_CONNECTSTATE_CLASS? Status { get; set; }
        public List<string> AppNames { get; set; }
        public string RemoteHostId { get; set; }
        
        public string RemoteSessionId { get; set; }
        public string ReportedUser { get; set; }
        public string EndUserSessionId { get; set; }
        public bool CurrentlyUnparented { get; set; }
        public string EndUserId { get; set; }
        public EsgSessionInfo EsgInfo { get; set; }
        public DateTime? LastRemoteSessionTime { get; set; }
        public RemoteSessionOperationType ApplicableSessionOperations { get; set; }

        /// <summary>
        /// HostOsType and LastLaunchRequestTime are read through .Value, and LaunchInfos and
        /// SessionInfo are dereferenced, so those must be loaded and have values. A missing
        /// CurrentlyUnparented becomes false. ApplicableSessionOperations is not set here and keeps
        /// its default.
        /// </summary>
        public RemoteSessionSummary(RemoteSession rs)
        {
            Host = rs.Host;
            HostOsType = rs.HostOsType.Value;
            Status = rs.Status;
            AppNames = rs.LaunchInfos.Select(i => i.ResourceName).ToList();
            RemoteHostId = rs.RemoteHostId;
            EndUserSessionId = rs.EndUserSessionId;
            EndUserId = rs.EndUserId;
            EsgInfo = rs.EsgSessionInfo;
            ReportedUser = rs.SessionInfo.User;
            LastRemoteSessionTime = rs.LastLaunchRequestTime.Value;
            RemoteSessionId = rs.RemoteSessionId;
            CurrentlyUnparented = rs.CurrentlyUnparented ?? false;
        }

        public RemoteSessionSummary()
        {
        }

        /// <summary>
        /// nameof gives only the member name, so nameof(Host) on this class yields the same "Host"
        /// string as the RemoteSession property. The list also names OsSessionShadowSupportMode,
        /// which the constructor does not read.
        /// </summary>
        public static string[] RequiredProjections = new string[] {
            nameof(Host),
            nameof(HostOsType),
            nameof(Status),
            nameof(RemoteSessionProject.LaunchInfos),
            nameof(RemoteSessionProject.RemoteHostId),
            nameof(RemoteSessionProject.EndUserSessionId),
            nameof(RemoteSessionProject.EndUserId),
            nameof(RemoteSessionProject.SessionInfo),
            nameof(RemoteSessionProject.EsgSessionInfo),
            nameof(RemoteSessionProject.LastLaunchRequestTime),
            nameof(RemoteSessionProject.RemoteSessionId),
            nameof(RemoteSessionProject.OsSessionShadowSupportMode),
            nameof(RemoteSessionProject.CurrentlyUnparented),
        };
    }

    [Serializable]
    [RequiresBackwardCompatibility]
    public class EndUserSessionSummary
    {
        public DateTime SessionStartTime { get; set; }
        public SessionCreationInfo CreationInfo { get; set; }
        public DateTime SessionLastContactTime { get; set; }
        public string EndUserSessionId { get; set; }
        public string EndUserId { get; set; }
        public AuthenticationAlgorithm AuthenticationAlgorithm { get; set; }
        

        public EndUserSessionSummary()
        {
        }

        /// <summary>
        /// SessionStartTime and SessionLastContact are read through .Value and Authentication is
        /// dereferenced, so each must be present in the source; RequiredProjections below lists
        /// them.
        /// </summary>
        public EndUserSessionSummary(EndUserSession es)
        {
            SessionStartTime = es.SessionStartTime.Value;
            CreationInfo = es.CreationInfo;
            EndUserSessionId = es.EndUserSessionId;
            SessionLastContactTime = es.SessionLastContact.Value;
            EndUserId = es.EndUserId;
            AuthenticationAlgorithm = es.Authentication.AuthenticationAlgorithm;
        }

        public static string[] RequiredProjections = new string[] {
            nameof(EndUserSessionProject.SessionStartTime),
            nameof(EndUserSessionProject.CreationInfo),
            nameof(EndUserSessionProject.SessionLastContact),
            nameof(EndUserSessionProject.EndUserSessionId),
            nameof(EndUserSessionProject.EndUserId),
            nameof(EndUserSessionProject.Authentication),
        };
    }

    [Serializable]
    [RequiresBackwardCompatibility]

    public class GetUserListResult
    {
        public string EndUserId { get; set; }
        public string Account { get; set; }
        public string Name { get; set; }
        public List<RemoteSessionSummary> RemoteSessionSummaries { get; set; }
        public List<EndUserSessionSummary> EndUserSessionSummaries { get; set; }
    }
}
