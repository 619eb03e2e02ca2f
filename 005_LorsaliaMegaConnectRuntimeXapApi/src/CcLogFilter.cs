/*
 * Decides whether a log event passes by comparing its priority with a threshold kept per module,
 * or with a default threshold when the module has no entry. AddFilter fills the per-module
 * dictionary, or sets the default when the module is null. IsLogEventLogged reads both, and
 * DeepCompare checks both properties for equality.
 */
using Lorsalia.Utilities.Generic;
using System;
using System.Collections.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
	[Serializable]
	[RequiresBackwardCompatibility(true)]
	[CppJsonQt]
	public class CcLogFilter : IDeepComparable
	{
		public Dictionary<string, PriorityLevel> MessageFilter { get; set; }

		public PriorityLevel DefaultLevel { get; set; }

		public CcLogFilter()
			: this(PriorityLevel.Warning)
		{ }

		public CcLogFilter(PriorityLevel defaultLevel)
		{
			MessageFilter = new Dictionary<string, PriorityLevel>();
			DefaultLevel = defaultLevel;
		}

		public void AddFilter(PriorityLevel priority, string module)
		{
			// A null module changes the default threshold instead of adding an entry, because a
			// Dictionary key cannot be null.
			if (module == null)
			{
				DefaultLevel = priority;
			}
			else
			{
				MessageFilter[module] = priority;
			}
		}

		public override string ToString()
		{
			return string.Format("MessageFilter {0}", MessageFilter.ToString());
		}

		public bool IsLogEventLogged(PriorityLevel level, string module)
		{
			PriorityLevel priority;
			if (!MessageFilter.TryGetValue(module, out priority))
			{
				priority = DefaultLevel;
			}

			// An event passes when its level is at or above the threshold. For example, a Warning
			// event passes a Warning threshold.
			return (level >= priority);
		}

        public bool DeepCompare(object compareTo)
        {
            const int memberCount = 2; 
            // The count of 2 matches the two properties compared below, so adding a property means
            // updating both.
            DeepCompareUtils.AssertPropertyCount<CcLogFilter>(this, memberCount);

            var other = compareTo as CcLogFilter;
            return DeepCompareUtils.Result(this == compareTo ||
                other != null &&
                DefaultLevel == other.DefaultLevel &&
                DeepCompareUtils.DeepCompare(MessageFilter, other.MessageFilter));
        }
	}
}
