/*
 * Records who created a configuration object and who last changed it. ConfigMetaData pairs two
 * ChangeInformation values, each holding a user name and a time. Both classes compare by value
 * through DeepCompare and print themselves for logging.
 */
using System;
using GigaSpaces.XAP.Space;
using GigaSpaces.XAP.Space.Metadata;
using GigaSpaces.Core.Metadata;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
	[Serializable]
    [RequiresBackwardCompatibility]
	public class ConfigMetaData: IDeepComparable
	{
		/// <summary>
		/// The setters are internal, so code outside this assembly can set these only through the
		/// constructor.
		/// </summary>
		public ChangeInformation Created { get; internal set; }

		public ChangeInformation LastChange { get; internal set; }

        public ConfigMetaData()
        {
        }

        public ConfigMetaData(ChangeInformation created, ChangeInformation lastChange)
        {
            Created = created;
            LastChange = lastChange;
        }

        public bool DeepCompare(object _compareTo)
        {
            // The count of 2 covers Created and LastChange; adding a property requires raising
            // this number and adding a matching comparison.
            DeepCompareUtils.AssertPropertyCount<ConfigMetaData>(this, 2);
            ConfigMetaData compareTo = _compareTo as ConfigMetaData;
            return DeepCompareUtils.Result(
                this == _compareTo ||
                (compareTo != null
                    && DeepCompareUtils.DeepCompare(Created, compareTo.Created)
                    && DeepCompareUtils.DeepCompare(LastChange, compareTo.LastChange)
                    ));
        }

        public override string ToString()
        {
            return String.Format("<ConfigMetaData Created {0}, LastChange {1}>",
                Created, LastChange);
        }
	}

	[Serializable]
    [RequiresBackwardCompatibility]
	public class ChangeInformation: IDeepComparable
	{
        public ChangeInformation(string changedBy, DateTime changeTime)
		{
			ChangedBy = changedBy;
			ChangeTime = changeTime;
		}

        public ChangeInformation()
		{
		}

        public string ChangedBy { get; internal set; }

        public DateTime ChangeTime { get; internal set; }

        public bool DeepCompare(object _compareTo)
        {
            DeepCompareUtils.AssertPropertyCount<ChangeInformation>(this, 2);
            ChangeInformation compareTo = _compareTo as ChangeInformation;
            return DeepCompareUtils.Result(
                this == _compareTo ||
                (compareTo != null
                    && ChangeTime == compareTo.ChangeTime
                    && ChangedBy == compareTo.ChangedBy
                    ));
        }

        public override string ToString()
        {
            return String.Format("<ChangeInformation ChangedBy '{0}', ChangeTime {1}>",
                ChangedBy, ChangeTime);
        }
	}
}
