/*
 * Defines serializable data types for end-user session activity: two log entries built from a
 * RemoteSession with optional resource and host details, and two GigaSpaces space entities holding
 * an end user's configuration and session-request status. Each log entry copies identifiers out of
 * the session once, at construction, and then acts as a plain property bag. Its DeepCompare checks
 * the property count, compares every property the class declares, and then hands off to the base
 * comparison. The space entities expose lowercase copies of name fields for indexed lookups, and
 * they differ in whether the space persists them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Lorsalia.Utilities.Generic;
using GigaSpaces.Core.Metadata;


namespace Lorsalia.MegaConnect.Runtime.XapApi {
    [Serializable]
    [RequiresBackwardCompatibility]
    public class RemoteSessionApplicationLogEntry : LogMessageInitial {

        public RemoteSessionApplicationLogEntry() {
        }

        /// <summary>
        /// Builds an entry from a live session. The session must not be null, because its members
        /// are read without a check. A null rDef leaves ResourceDefinitionId and ApplicationName
        /// null.
        /// </summary>
        public RemoteSessionApplicationLogEntry( RemoteSession session, ResourceDefinition rDef ) : base( PriorityLevel.Reporting
                                                                                            , "End User Mgmt" ) {
            // Order matters here. This line keeps whatever EventId holds after the base
            // constructor as this entry's own id, before the next line replaces EventId with the
            // session id. Swapping the two lines would make both values equal the session id.
            RemoteSessionApplicationId = EventId;
            EventId = session.RemoteSessionId;
            RemoteSessionId = session.RemoteSessionId;
            EndUserId = session.EndUserId;
            EndUserSessionId = session.EndUserSessionId;
            TenantId = session.TenantId;
            if (rDef != null) {
                ResourceDefinitionId = rDef.ResourceDefinitionId;
                ApplicationName = rDef.DisplayName;
            }
        }

        public virtual string RemoteSessionApplicationId {
            get;
            set;
        }
        public virtual string RemoteSessionId { get; set; }
        public virtual string TenantId { get; set; }
        public virtual string EndUserId { get; set; }
        public virtual string EndUserSessionId { get; set; }
        public virtual string ApplicationName { get; set; }
        public virtual string ResourceDefinitionId { get; set; }



        public override string ToString() {
            return $"<RemoteSessionApplicationLogEntry EventId {EventId}, EndUserSessionId {EndUserSessionId} ApplicationName {ApplicationName}";


        }

        public override bool DeepCompare( object compareTo ) {
            // Checks the property count against the base members plus the seven declared here. A
            // property added to this class must be counted here and also added to the comparison
            // below.
            DeepCompareUtils.AssertPropertyCount<RemoteSessionApplicationLogEntry>( this, CcLoggingBaseMembers + 7 );
            var compareToRemoteSession = compareTo as RemoteSessionApplicationLogEntry;
            // When both are the same reference, this returns true before any field is read. An
            // argument that is null or not a RemoteSessionApplicationLogEntry fails the cast and
            // returns false through DeepCompareUtils.Result.
            if (ReferenceEquals( this, compareTo )) {
                return true;
            }

            if (compareToRemoteSession == null) {
                return DeepCompareUtils.Result( false );
            }

            // The class's own properties are compared first with string equality, where two nulls
            // count as equal. base.DeepCompare runs only if all seven match.
            return
                DeepCompareUtils.Result(
                                        TenantId == compareToRemoteSession.TenantId &&
                                        RemoteSessionApplicationId == compareToRemoteSession.RemoteSessionApplicationId &&
                                        RemoteSessionId == compareToRemoteSession.RemoteSessionId &&
                                        EndUserId == compareToRemoteSession.EndUserId &&
                                        EndUserSessionId == compareToRemoteSession.EndUserSessionId &&
                                        ResourceDefinitionId == compareToRemoteSession.ResourceDefinitionId &&
                                        ApplicationName == compareToRemoteSession.ApplicationName &&
                                        base.DeepCompare( compareToRemoteSession )
                                       );
        }

    }

    [Serializable]
    [RequiresBackwardCompatibility]
    public class RemoteSessionLogEntry : LogMessageInitial {

        public RemoteSessionLogEntry() {
        }

        /// <summary>
        /// Works like the application entry, except that EventId simply becomes the session id. A
        /// null rHost sets both host fields to empty strings rather than null, so they are never
        /// null after this constructor. A null rDef still leaves its two fields null.
        /// </summary>
        public RemoteSessionLogEntry( RemoteSession session, ResourceDefinition rDef, RemoteHostStatus rHost )
            : base( PriorityLevel.Reporting, "End User Mgmt" ) {
            EventId = session.RemoteSessionId;
            RemoteSessionId = session.RemoteSessionId;
            EndUserId = session.EndUserId;
            EndUserSessionId = session.EndUserSessionId;
            TenantId = session.TenantId;
            if (rDef != null) {
                ResourceDefinitionId = rDef.ResourceDefinitionId;
                InitialApplicationName = rDef.DisplayName;
            }
            if (rHost != null) {
                RemoteHostId = rHost.RemoteHostId;
                RemoteHostName = rHost.HostName;
            } else {
                RemoteHostId = "";
                RemoteHostName = "";
            }
        }
        public virtual string RemoteSessionId { get; set; }
        public virtual string TenantId { get; set; }
        public virtual string EndUserId { get; set; }
        public virtual string EndUserSessionId { get; set; }
        public virtual string InitialApplicationName { get; set; }
        public virtual string ResourceDefinitionId { get; set; }
        public virtual string RemoteHostName { get; set; }
        public virtual string RemoteHostId {
            get;
            set;
        }



        public override string ToString() {
            return $"<RemoteSessionLogEntry EventId {EventId}, EndUserSessionId {EndUserSessionId}";


        }

        public override bool DeepCompare( object compareTo ) {
            // Eight properties of this class are counted here. The reference check comes before
            // the null check, so comparing an entry with itself never reads compareTo's fields.
            DeepCompareUtils.AssertPropertyCount<RemoteSessionLogEntry>( this, CcLoggingBaseMembers + 8 );
            var compareToRemoteSession = compareTo as RemoteSessionLogEntry;
            if (ReferenceEquals( this, compareTo )) {
                return true;
            }

            if (compareToRemoteSession == null) {
                // This branch returns plain false, without going through DeepCompareUtils.Result
                // as the other result does.
                return false;
            }

            return
                DeepCompareUtils.Result(
                                        EndUserSessionId == compareToRemoteSession.EndUserSessionId &&
                                        EndUserId == compareToRemoteSession.EndUserId &&
                                                TenantId == compareToRemoteSession.TenantId &&
                                        RemoteSessionId == compareToRemoteSession.RemoteSessionId &&

                                        ResourceDefinitionId == compareToRemoteSession.ResourceDefinitionId &&
                                        InitialApplicationName == compareToRemoteSession.InitialApplicationName &&
                                        RemoteHostId == compareToRemoteSession.RemoteHostId &&
                                        RemoteHostName == compareToRemoteSession.RemoteHostName &&
                                        base.DeepCompare( compareToRemoteSession )
                                       );
        }

    }

    /// <summary>
    /// Entity class representing the current End User Config
    /// </summary>
    [Serializable]
    [SpaceClass]
    [RequiresBackwardCompatibility]
    public class EndUserConfig : IDeepComparable {
        [SpaceID( AutoGenerate = false )]
        public virtual string EndUserId {
            get;
            set;
        }

        /// <summary>
        /// This is the space version field. DeepCompare includes it, so two configs that match in
        /// every other field still differ if their versions differ.
        /// </summary>
        [SpaceVersion]
        public virtual int Version {
            get;
            set;
        }

        /// <summary>
        /// The constant true marks this entity for persistence by the space. EndUserStatus uses the
        /// opposite constant.
        /// </summary>
        [SpacePersist]
        public virtual bool PersistAlways {
            get {
                return true;
            }
        }

        public virtual string DownLevelLogonName { get; set; }
        public virtual string UserPrincipalName { get; set; }
        public virtual string PersonName { get; set; }
        [SpaceIndex( Type = SpaceIndexType.Basic )]
        public virtual string TenantId { get; set; }
        public virtual DateTime? InitialLoginTime { get; set; }


        /// <summary>
        /// A read-only, indexed lowercase copy of PersonName, so lookups can match regardless of
        /// case. It is null when PersonName is null, and ToLower uses the current culture.
        /// </summary>
        [SpaceIndex( Type = SpaceIndexType.Basic )]
        public string PersonNameLc {
            get {
                return PersonName?.ToLower();
            }
        }

        [SpaceIndex( Type = SpaceIndexType.Basic )]
        public string UserPrincipalNameLc {
            get {
                return UserPrincipalName?.ToLower();
            }
        }

        public virtual EndUserProperties Properties {
            get;
            set;
        }

        #region IDeepComparable Members

        public bool DeepCompare( object compareTo ) {
            // Eleven counts every public property, including PersistAlways and the two lowercase
            // ones. Those three are derived, so only the other eight are compared below, and
            // Properties is compared deeply rather than by reference.
            DeepCompareUtils.AssertPropertyCount<EndUserConfig>( this, 11 );
            var compareToEndUser = compareTo as EndUserConfig;
            return DeepCompareUtils.Result(
                                           ReferenceEquals( this, compareTo ) ||
                                            (
                                             compareToEndUser != null &&
                                             EndUserId == compareToEndUser.EndUserId &&
                                             Version == compareToEndUser.Version &&
                                             DownLevelLogonName == compareToEndUser.DownLevelLogonName &&
                                             UserPrincipalName == compareToEndUser.UserPrincipalName &&
                                             PersonName == compareToEndUser.PersonName &&
                                             InitialLoginTime == compareToEndUser.InitialLoginTime &&
                                             TenantId == compareToEndUser.TenantId &&
                                             DeepCompareUtils.DeepCompare(Properties , compareToEndUser.Properties )
                                            )
                                          );
        }

        #endregion

        /// <summary>
        /// Override ToString - for trace statements
        /// </summary>
        /// <returns></returns>
        public override string ToString() {
            // Trace output shows DownLevelLogonName and UserPrincipalName under the keys
            // NetBiosDomainName and DnsDomainName. It leaves out TenantId and Properties.
            return $"<EndUserConfig EndUserId={EndUserId}, NetBiosDomainName='{DownLevelLogonName}', DnsDomainName='{UserPrincipalName}', PersonName='{PersonName}', InitialLoginTime={InitialLoginTime}, Version='{Version}'>";
        }




    }



    /// <summary>
    /// Entity class representing a End User Requested Sessions
    /// </summary>
    [Serializable]
    [SpaceClass]
    [RequiresBackwardCompatibility]
    public class EndUserStatus {
        [SpaceID( AutoGenerate = false )]
        public string EndUserId { get; set; }

        /// <summary>
        /// The constant false marks status entries as not persisted, the reverse of EndUserConfig.
        /// </summary>
        [SpacePersist]
        public bool PersistNever {
            get {
                return false;
            }
        }

        public List<RemoteSessionRequest> RequestedSessions { get; set; }

        /// <summary>
        /// The ordered index supports range queries on this time, such as finding statuses whose
        /// oldest request is before a cutoff. The value is set directly, not derived from
        /// RequestedSessions.
        /// </summary>
        [SpaceIndex( Type = SpaceIndexType.Ordered )]
        public DateTime? OldestRequestedSession {
            get;
            set;
        }



        /// <summary>
        /// Index for cross-restart persistence
        /// </summary>
        [SpaceIndex( Type = SpaceIndexType.Basic )]
        public string DownLevelLogonNameLc {
            // Unlike UserPrincipalNameLc, this lowercase field is stored rather than computed, so
            // lowercasing it is left to whoever sets it.
            get;
            set;
        }

        /// <summary>
        /// Index for cross-restart persistence
        /// </summary>
        public string UserPrincipalName {
            get;
            set;
        }


        [SpaceIndex( Type = SpaceIndexType.Basic )]
        public string UserPrincipalNameLc {
            get {
                // Derived from UserPrincipalName on every read, and null stays null.
                return UserPrincipalName != null ? UserPrincipalName.ToLower() : null;
            }
        }
        //End-User Full name from Active Directory
        [SpaceIndex( Type = SpaceIndexType.Basic )]
        public string PersonName { get; set; }


        /// <summary>
        /// Unlike in EndUserConfig, TenantId is not indexed here.
        /// </summary>
        public string TenantId { get; set; }




        /// <summary>
        /// Override ToString - for trace statements
        /// </summary>
        /// <returns></returns>
        public override string ToString() {
            // A null list prints nothing after "RequestedSessions=", because the conditional
            // yields a null string. Otherwise the entries are joined by
            // ListUtilities.ConcatenateToString with a comma separator.
            return $"<EndUserStatus EndUserId={EndUserId}, UserPrincipalName='{UserPrincipalName}', PersonName='{PersonName}', RequestedSessions={(RequestedSessions !=null ? ListUtilities.ConcatenateToString(RequestedSessions, ",", int.MaxValue) : null)}>";
        }




    }



}
