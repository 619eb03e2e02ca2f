using System;
using System.Collections.Generic;
using System.Linq;

namespace Lorsalia.Utilities.Generic
{
	/// <summary>
	/// The totals of one named timer in one process.
	/// </summary>
	[Serializable]
	public class TimerData
	{
		public string Name { get; set; }
		public long Count { get; set; }
		public double TotalMilliseconds { get; set; }
	}

	public static class NamedTimerCollection
	{
		/// <summary>
		/// Adds up the timers of the same name from several processes, e.g. the partitions of a grid.
		/// </summary>
		public static List<TimerData> MergeResults(List<TimerData>[] results)
		{
			return results.Where(r => r != null).SelectMany(r => r).GroupBy(t => t.Name)
				.Select(g => new TimerData { Name = g.Key, Count = g.Sum(t => t.Count), TotalMilliseconds = g.Sum(t => t.TotalMilliseconds) })
				.ToList();
		}
	}
}
