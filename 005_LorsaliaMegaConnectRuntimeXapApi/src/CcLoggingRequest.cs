/*
 * Wraps a log message as a GigaSpaces space entry with its own id, a routing key and a retry
 * count. The constructor first validates the message and, on failure, writes it to the console and
 * debug output before rethrowing. It then assigns a fresh 36-character id and a routing value, and
 * starts the retry count at zero. The parameterless constructor leaves everything unset.
 */
using Lorsalia.Utilities.Generic;
using GigaSpaces.Core.Metadata;
using System;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
	[SpaceClass(FifoSupport = FifoSupport.Operation)]
	public class CcLoggingRequest
	{
		public CcLoggingBase LoggingBase;

		[SpaceID(AutoGenerate = false)]
		public string LoggingRequestId { get; set; }

		/// <summary>
		/// The getter always returns false, which marks the entry as not persisted.
		/// </summary>
		[SpacePersist]
		public bool PersistNever { get { return false; }}

		[SpaceRouting]
		public int? RoutingId { get; set; }

		public int? RetryCount { get; set; }

        public CcLoggingRequest(CcLoggingBase loggingBase, int routing)
		{
		    try
		    {
                loggingBase.AssertValid();
		    }
		    catch (Exception ex)
		    {
		        Console.WriteLine("**** invalid logging message: {0}. {1}", ex.Message, loggingBase);
                DebuggingNoTranslate.OutputDebugString("**** invalid logging message: {0}. {1}", ex.Message, loggingBase);
		        throw;
		    }

			LoggingRequestId = StringUtilities.UniqueId();
			Debugging.AlwaysAssert(RuntimeClientServerInterface2_Net4Error.IdTooLong, LoggingRequestId.Length == 36, LoggingRequestId);
		    
            // A routing argument of -12345 asks for a routing value taken from the hash code of a
            // fresh unique id. Any other value is used as given.
            RoutingId = (routing != -12345) ? routing : StringUtilities.UniqueId().GetHashCode();
			LoggingBase = loggingBase;
		    RetryCount = 0;
		}

		public CcLoggingRequest()
		{ }

		public override string ToString()
		{
			string loggingBaseStr = string.Empty;
			if(LoggingBase != null)
			{
				loggingBaseStr = LoggingBase.ToString();
			}
			return string.Format("<CcLoggingRequest LoggingRequestId {0}, RoutingId {1}, RetryCount {2}, LoggingBase {3}>", LoggingRequestId, RoutingId, RetryCount, loggingBaseStr);
		}
	}
}
