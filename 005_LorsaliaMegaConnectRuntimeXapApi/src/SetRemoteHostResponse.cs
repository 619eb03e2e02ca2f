/*
 * Carries a request's ID, type and string or browse-parameter body, with flags saying whether a
 * reply or a registration is expected.
 */
using System;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility]
    public class SetRemoteHostResponse
	{
        public string RequestId { get; set; }

        public RemoteHostRequestType? RequestType { get; set; }

        public string RequestObjectString { get; set; }

        public BrowsingInfoParameters RequestObjectBrowsingInfoParameters { get; set; }

        public bool? ReplyExpected { get; set; }

        public bool? RegisterExpected { get; set; }
	}
}
