/*
 * A space object holding a report's bytes and its save name. It is keyed by ResultId and routed by
 * AdminSessionId, so all results of one session share a partition.
 */
using System;
using System.Collections.Concurrent;
using GigaSpaces.Core;
using GigaSpaces.Core.Metadata;
using Lorsalia.Utilities.Generic;
using Lorsalia.MegaConnect.Runtime.XapApi;
using Lorsalia.CloudConnect.Utilities;
using System.Xml.Serialization;
using System.DirectoryServices.AccountManagement;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [SpaceClass]
    [RequiresBackwardCompatibility]
    public class ReportResult
    {
        [SpaceRouting]
        public string AdminSessionId { get; set; }
        [SpaceID]
        public string ResultId { get; set; }
        public string SaveAs { get; set; }
        public byte[] Data { get; set; }

        /// <summary>
        /// Fixed at false for every instance, which marks results as not persisted.
        /// </summary>
        [SpacePersist]
        public bool PersistNever { get { return false; } }
    }
}
