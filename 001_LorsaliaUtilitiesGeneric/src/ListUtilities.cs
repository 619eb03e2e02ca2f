using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Extension methods on sequences and lists.
    /// </summary>
    public static class ListUtilities
    {
        /// <summary>
        /// Joins the items with the separator, at most maxElts of them (see <see cref="StringUtilities.ConcatenateToString{T}"/>).
        /// </summary>
        public static string ConcatenateToString<T>(this IEnumerable<T> valueList, string separatorString = "", int maxElts = int.MaxValue)
        {
            return StringUtilities.ConcatenateToString(valueList, separatorString, maxElts);
        }

        /// <summary>
        /// The items as a comma-separated list, the form that <see cref="StringUtilities.CslSplit"/> reads back.
        /// </summary>
        public static string CslString(this IEnumerable valueList)
        {
            return valueList == null ? "" : valueList.Cast<object>().ConcatenateToString(",");
        }

        public static IEnumerable<IList<T>> PartitionToChunksOfSize<T>(this IList<T> list, int chunkSize)
        {
            for (int i = 0; i < list.Count; i += chunkSize)
            {
                yield return list.Skip(i).Take(chunkSize).ToList();
            }
        }

        /// <summary>
        /// Splits the list into n chunks of nearly equal size (the first ones one longer).
        /// </summary>
        public static IEnumerable<List<T>> PartitionIntoNumberChunks<T>(this IList<T> list, int numberOfChunks)
        {
            int start = 0;
            for (int i = 0; i < numberOfChunks; i++)
            {
                int size = list.Count / numberOfChunks + (i < list.Count % numberOfChunks ? 1 : 0);
                yield return list.Skip(start).Take(size).ToList();
                start += size;
            }
        }

        public static void Shuffle<T>(this List<T> list, Random random)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = random.Next(i + 1);
                T tmp = list[i];
                list[i] = list[j];
                list[j] = tmp;
            }
        }

        private static readonly Random s_Random = new Random();

        public static T RandomElement<T>(IList<T> list)
        {
            lock (s_Random)
            {
                return list[s_Random.Next(list.Count)];
            }
        }
    }
}
