/*
 * Reducer that merges several LicenseUsage results into one total by adding the user counts and
 * the per-resource-group counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorsalia.CloudConnect.Utilities;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility(false)]
    public class LicenseUsage : ISupportsResultReducer
    {
        public int NumberUsers { get; set; }

        public Dictionary<string, int> ResourceGroupCounts { get; set; }

        public object Reduce(IEnumerable<object> results)
        {
            // The first result serves as the accumulator and is changed in place. An empty
            // sequence makes First throw, and each later item must be a LicenseUsage whose counts
            // are not null.
            var resultArr = (LicenseUsage) results.First();
            foreach (var result in results.Skip(1).Cast<LicenseUsage>())
            {
                resultArr.NumberUsers += result.NumberUsers;
                foreach (var keyValuePair in result.ResourceGroupCounts)
                {
                    // A missing key starts at zero, so merging {a:2} with {a:3, b:1} gives {a:5,
                    // b:1}.
                    var count = 0;
                    resultArr.ResourceGroupCounts.TryGetValue(keyValuePair.Key, out count);
                    resultArr.ResourceGroupCounts[keyValuePair.Key] = count + keyValuePair.Value;
                }
            }
            return resultArr;
        }
    }
}
