using System;
using System.Runtime.Serialization;

namespace Lorsalia.CloudConnect.Utilities
{
	/// <summary>
	/// An error whose message alone tells the caller what went wrong; StdResultReducer passes it on
	/// unwrapped from a broadcast call.
	/// </summary>
	[Serializable]
	public class CloudConnectSimpleException : Exception
	{
		public CloudConnectSimpleException(string message) : base(message)
		{
		}

		protected CloudConnectSimpleException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
