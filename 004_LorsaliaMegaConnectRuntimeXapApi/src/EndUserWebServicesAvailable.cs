/*
 * Serializable list of end-user web server entries. Its ToString prints the count followed by the
 * entries joined with newlines.
 */
using System;
using System.Collections.Generic;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility]
    public class EndUserWebServicesAvailable
    {
        public List<string> EndUserWebServers { get; set; }

        public EndUserWebServicesAvailable()
        {
            // Starting with an empty list lets ToString read Count on a newly built instance.
            EndUserWebServers = new List<string>();
        }

        public override string ToString()
        {
            return $"<EndUserWebServicesAvailable Count {EndUserWebServers.Count}, {EndUserWebServers.ConcatenateToString("\n")}>";
        }
    }
}
