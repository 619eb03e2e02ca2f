using System;

namespace Lorsalia.CloudConnect.Utilities
{
	/// <summary>
	/// A request that is processed through the space (see ProcessItemAsync): written with Processed
	/// false, taken by the processing side, and written back with Processed true and the result, or the
	/// Exception raised, under the same id and routing. Subclasses declare the [SpaceID] and [SpaceRouting].
	/// </summary>
	[Serializable]
	public abstract class ProcessItem
	{
		public bool? Processed { get; set; }

		/// <summary>
		/// Lease in ms that the processing side gives the result entry.
		/// </summary>
		public long? ResultLease { get; set; }

		public Exception Exception { get; set; }
	}
}
