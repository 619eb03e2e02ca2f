using System.Collections.Generic;

namespace Lorsalia.CloudConnect.Utilities
{
	/// <summary>
	/// A broadcast result type that merges the results of all partitions itself (see StdResultReducer).
	/// </summary>
	public interface ISupportsResultReducer
	{
		object Reduce(IEnumerable<object> results);
	}
}
