/*
 * Holds the parameters of a browse request: root paths, a depth and an extensions string, as
 * carried by RemoteHostRequest.
 */
using System;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
	[Serializable]
    [RequiresBackwardCompatibility]
    [CppJsonQt]
    public class BrowsingInfoParameters
	{
        public string[] Roots { get; set; }

        public int Depth { get; set; }

        public string Extensions { get; set; }
	}
}
