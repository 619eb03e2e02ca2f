/*
 * Models a browsed directory tree in which each folder holds subfolders and applications in sorted
 * lists keyed by name. Clone, HasApplication and TotalApplications all recurse through SubFolders,
 * so their cost grows with the whole tree below the folder.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility]
    public class BrowsingFolder : BrowsingItem
	{
        /// <summary>
        /// Sorted by folder name; SortedList.Add throws on a duplicate or null key.
        /// </summary>
        public SortedList<string, BrowsingFolder> SubFolders = new SortedList<string, BrowsingFolder>();

		public SortedList<string, BrowsingApplication> Files = new SortedList<string, BrowsingApplication>();

		#region Constructor, Finalizer, om overrides


		public BrowsingFolder()
		{
		}

        public BrowsingFolder(string name, string path)
            : base(name, path, null, null)
		{
		}

		public override string ToString()
		{
			return ToString(0);
		}

        /// <summary>
        /// Counts direct children only, e.g. "&lt;BrowsingFolder Tools; 3 Files, 2 Folders&gt;";
        /// nested contents are not included.
        /// </summary>
        public override string ToString(int depth)
        {
            return string.Format("<BrowsingFolder {0}; {1} Files, {2} Folders>", Name, Files.Count, SubFolders.Count);
        }
		#endregion

		#region Accessors

        /// <summary>
        /// Deep copy that clones each subfolder and application and re-keys it by its own Name, so
        /// two children sharing a Name make Add throw.
        /// </summary>
        public BrowsingFolder Clone()
		{
            BrowsingFolder returnValue = new BrowsingFolder(Name, Path);

			returnValue.Label = Label;

            foreach (BrowsingFolder duplicateFolder in SubFolders.Values)
			{
				returnValue.SubFolders.Add(duplicateFolder.Name, duplicateFolder.Clone());
			}
            foreach (BrowsingApplication duplicateApplication in Files.Values)
			{
				returnValue.Files.Add(duplicateApplication.Name, duplicateApplication.Clone());
			}

			return returnValue;
		}

       /// <summary>
       /// Searches depth first and returns true at the first folder found with any file.
       /// </summary>
       public bool HasApplication()
        {
            if(Files.Count > 0)
            {
                return true;
            }

            foreach (BrowsingFolder subFolder in SubFolders.Values)
            {
                if (subFolder.HasApplication())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sums files at every level, e.g. two files here plus a subfolder holding three gives 5.
        /// </summary>
        public int TotalApplications()
        {
            var returnValue = Files.Count;

            foreach (BrowsingFolder subFolder in SubFolders.Values)
            {
                returnValue += subFolder.TotalApplications();
            }

            return returnValue;
        }
		#endregion
	}
}
