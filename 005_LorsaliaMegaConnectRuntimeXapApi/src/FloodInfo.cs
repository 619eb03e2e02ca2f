using System.Collections.Concurrent;
using Lorsalia.Utilities.Generic;
using GigaSpaces.Core.Linq;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
	/// <summary>
	/// Pairs an original log message with a count kept against it.
	/// </summary>
	internal class FloodInfo 
	{
		internal MessageLogEntry m_OriginalMessage;

		internal long m_Count;
	}
}
