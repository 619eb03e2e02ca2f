/*
 * Carries an application's icon string and absolute path as a serializable record; the path is a
 * public field, not a property.
 */
using System;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
	[Serializable]
    [RequiresBackwardCompatibility]
    [CppJsonQt]
    public class ApplicationInfo
	{
		public string AssociatedIconString { get; set; }
        public string AbsolutPathName;
	}
}
