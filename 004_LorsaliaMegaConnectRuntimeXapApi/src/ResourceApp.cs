/*
 * Identifies an app by its resource definition, resource group and binding group ids, and converts
 * that triple to and from a single '^'-joined string.
 */
using System;
using System.Linq;
using Lorsalia.Utilities.Generic;
namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility]
    public abstract class ResourceItem
    {
        public string DisplayFolderPath { get; set; }
    }

    [Serializable]
    [RequiresBackwardCompatibility]
    public class ResourceApp : ResourceItem
    {
        public string ResourceDefinitionId { get; set; }
        public string ResourceGroupId { get; set; }
        public string BindingGroupId { get; set; }
        public AppDisplayProperties DisplayProperties { get; set; }
        /// <summary>
        /// For example, ids "d", "g" and "b" give "d^g^b". A null id becomes an empty segment.
        /// </summary>
        public string CombinedId()
        {
            return ResourceDefinitionId + "^" + ResourceGroupId + "^" + BindingGroupId;
        }

        public string ResourceGroupName { get; set; }
        public string ResourceDisplayName { get; set; }
        /// <summary>
        /// Needs at least two '^' characters or the indexing fails; IsValidCombinedId checks for
        /// exactly two. A round trip only holds when no id contains '^'.
        /// </summary>
        public static ResourceApp FromCombinedId(string combinedId)
        {
            var pairs = combinedId.Split('^');
            return new ResourceApp
            {
                ResourceDefinitionId = pairs[0],
                ResourceGroupId = pairs[1],
                BindingGroupId = pairs[2],
            };
        }
        public static bool IsValidCombinedId(string combinedId)
        {
            if (combinedId == null)
                return false;
            return combinedId.Count(x => x == '^') == 2;
        }
    }
}
