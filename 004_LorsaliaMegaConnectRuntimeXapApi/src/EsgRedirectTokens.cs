/*
 * Four GigaSpaces space entry types hold ESG connection, redirect and reconnect tokens and per
 * remote session info. Each is routed on EndUserId, so all of one user's entries go to the same
 * partition. Each is keyed by a string id that the caller assigns, because auto-generation is off.
 * A read-only SpacePersist property that always returns false marks every entry as not to be
 * persisted.
 */
using GigaSpaces.Core.Metadata;
using System;
using System.Collections.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
#pragma warning disable SA1402
    [SpaceClass]
    public class EsgConnectionToken
    {
        [SpaceRouting]
        public string EndUserId { get; set; }
        public string EndUserSessionId { get; set; }
        [SpaceID(AutoGenerate = false)]
        public string ClientToken { get; set; }
        [SpacePersist]
        public bool PersistNever => false;

        public string ServerToken { get; set; }
        public string Host { get; set; }
        public string AccessServerHost { get; set; }
        /// <summary>
        /// The numeric fields are nullable, so a template can leave them null, and GigaSpaces
        /// treats a null field as match-any when querying by example.
        /// </summary>
        public int? AccessServerPort { get; set; }

        public List<int> Ports { get; set; }
        public string EsgRemoteSessionId { get; set; }
        public int? UseCount { get; set; }
        public int? CcId { get; set; }
    }

    [SpaceClass]
    public class EsgRedirectToken
    {
        [SpaceRouting]
        public string EndUserId { get; set; }
        public string EndUserSessionId { get; set; }
        [SpaceID(AutoGenerate = false)]
        public string ReconnectAndRedirectToken { get; set; }
        [SpacePersist]
        public bool PersistNever => false;
        public string EsgRemoteSessionId { get; set; }
    }

    [SpaceClass]
    public class EsgReconnectToken
    {
        [SpaceRouting]
        public string EndUserId { get; set; }
        public string EndUserSessionId { get; set; }
        public string RemoteSessionId { get; set; }
        [SpaceID(AutoGenerate = false)]
        public string ReconnectAndRedirectToken { get; set; }
        [SpacePersist]
        public bool PersistNever => false;
        public string Host { get; set; }
        public string AccessServerHost { get; set; }
        public int? AccessServerPort { get; set; }
        public int? Port { get; set; }
        public bool? Active { get; set; }
        /// <summary>
        /// A Basic index speeds equality lookups of reconnect tokens by EsgRemoteSessionId, which
        /// is not their id.
        /// </summary>
        [SpaceIndex(Type = SpaceIndexType.Basic)]
        public string EsgRemoteSessionId { get; set; }
    }

    [SpaceClass]
    public class EsgRemoteSessionInfo
    {
        [SpaceRouting]
        public string EndUserId { get; set; }
        [SpaceID(AutoGenerate = false)]
        public string EsgRemoteSessionId { get; set; }
        [SpacePersist]
        public bool PersistNever => false;
        public EsgSessionInfo EsgSessionInfo { get; set; }
    }
}
