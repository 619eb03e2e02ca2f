/*
 * Holds the data shared by every log message: an event id, client creation and database times,
 * priority, module, submodule and instance id. The level-and-module constructor stamps a fresh
 * unique id and the current UTC time from the shared static TimeProvider. The id-only constructor
 * reuses an existing id and leaves the times unset. AssertValid requires only a non-empty EventId,
 * and DeepCompare compares all seven properties by value.
 */
using Lorsalia.Utilities.Generic;
using System;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
	[Serializable]
	[RequiresBackwardCompatibility]
	[CppJsonQt]
	public abstract class CcLoggingBase : IDeepComparable
	{
        /// <summary>
        /// Counted once by reflection over the base type and exposed to derived classes.
        /// </summary>
        protected static readonly int CcLoggingBaseMembers = ReflectionUtilities2.GetNumberOfPropertiesAndMembers(typeof(CcLoggingBase));
        
        public virtual string EventId { get; set; }
        
		public virtual DateTime? ClientMessageCreationTime { get; set; }

		public virtual DateTime? DbCreationTime { get; set; }
		
		public virtual PriorityLevel? Priority { get; set; }
		
		public virtual string Module { get; set; }
		
		public virtual string Submodule { get; set; }
		
		public virtual string InstanceId { get; set; }

		public virtual void AssertValid()
		{
            DebuggingNoTranslate.AlwaysAssert(!string.IsNullOrEmpty(EventId), "Event id must be set");
		}
		
		/// <summary>
		/// The static constructor installs the real clock before any instance constructor reads
		/// TimeProvider, and callers can replace it through the public setter.
		/// </summary>
		static CcLoggingBase()
		{
			TimeProvider = new ActualTimeProvider();
		}

		public static ITimeProvider TimeProvider { get; set; }

		public CcLoggingBase()
		{ }

		public CcLoggingBase(PriorityLevel level, string module)
		{
            EventId = StringUtilities.UniqueId();
            ClientMessageCreationTime = TimeProvider.UtcNow;
			Priority = level;
			Module = module;
		}
		
		/// <summary>
		/// Refers to an existing event by its id, so no timestamp, priority or module is set here.
		/// </summary>
		public CcLoggingBase(string logRequestId)
		{
			EventId = logRequestId;
		}

		public override string ToString()
		{
			return string.Format("<EventId {0}, LocalTime {2}, Level{3}, Module {4}, Submodule {5}, InstanceId {6}>", 
			                     EventId, -1, ClientMessageCreationTime, Priority, Module, Submodule, InstanceId);
		}

        public virtual bool DeepCompare(object compareTo)
        {
            const int memberCount = 7; 
            DeepCompareUtils.AssertPropertyCount(typeof(CcLoggingBase), memberCount);

            var temp = compareTo as CcLoggingBase;

            // The same reference returns true directly and skips DeepCompareUtils.Result.
            if (this == compareTo)
            {
                return true;
            }

            return DeepCompareUtils.Result(
                    temp != null &&
                    EventId == temp.EventId &&
                    ClientMessageCreationTime == temp.ClientMessageCreationTime &&
                    DbCreationTime == temp.DbCreationTime &&
                    Priority == temp.Priority &&
                    Module == temp.Module &&
                    Submodule == temp.Submodule &&
                    InstanceId == temp.InstanceId
                );
        }
	}
}
