/*
 * Reports in one flag whether sharing an application on a host succeeded, defaulting to false.
 */
using System;
using Lorsalia.Utilities.Generic;



namespace Lorsalia.MegaConnect.Runtime.XapApi
{
	[Serializable]
    [RequiresBackwardCompatibility]
    [CppJsonQt]
    public class ApplicationSharingOnHostInfo
	{
		public bool Succeeded {get; set;}
    }
}
