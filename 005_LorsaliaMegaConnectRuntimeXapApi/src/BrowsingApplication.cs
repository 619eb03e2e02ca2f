/*
 * Describes one application found while browsing, adding an icon string to the name, path and
 * label kept by BrowsingItem, with a copy method and a case-insensitive key.
 */
using System;
using Lorsalia.Utilities.Generic;

namespace  Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility(isCppAlso:true)]
    [CppJsonQt]
    public class BrowsingApplication : BrowsingItem
    {
      
		public string ApplicationString;

		#region Constructor, Finalizer, om overrides

		public BrowsingApplication()
		{
		}

        public BrowsingApplication(string name, string path,string iconString, string label, string fullPath = null)
            : base(name, path, label, fullPath)
		{
		    ApplicationString = iconString;
		}

		#endregion
		#region Accessors

        /// <summary>
        /// Copies through the Label getter, so a null label is stored in the copy as the
        /// name-derived fallback.
        /// </summary>
        public BrowsingApplication Clone()
		{
            return new BrowsingApplication
            {
                Name = Name,
                Path = Path,
                ApplicationString = ApplicationString,
                Label = Label,
                FullPath = FullPath
            };

		}

	    /// <summary>
	    /// Lowercases path and name and joins them with ';', e.g. "C:\Apps\" and "Edit.EXE" give
	    /// "c:\apps\;edit.exe"; a null part adds nothing.
	    /// </summary>
	    public string Signature()
	    {
	        return Path?.ToLower() + ";" + Name?.ToLower();
	    }
        #endregion
    }
}
