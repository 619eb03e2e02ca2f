/*
 * A named folder in the resource tree whose Items can hold apps and further folders.
 */
using System;
using System.Collections.Generic;
using Lorsalia.Utilities.Generic;
namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility]
    public class ResourceFolder : ResourceItem
    {
        public string FolderName { get; set; }
        public List<ResourceItem> Items { get; set; }
    }
}
