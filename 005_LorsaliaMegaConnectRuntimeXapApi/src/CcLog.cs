using System;
using System.Collections.Generic;
using System.Threading;
using Lorsalia.Utilities.Generic;
using GigaSpaces.Core;
using GigaSpaces.Core.Exceptions;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
	public static class CcLog
	{
		/// <summary>
		/// The proxy and routing id sit in one reference, so the flood handler always reads a
		/// matching pair. The last successful write sets it, and a failed summary write clears it.
		/// </summary>
		private static volatile Tuple<ISpaceProxy, int> s_FloodMessageSpaceInfo;
		private static Thread s_FloodMessageWriterThread = default;
		public const Int32 CLIENT_ROUTING = -12345;

		public static int MaxPerInterval { get; set; } = 10;

		public static TimeSpan FloodInterval { get; set; } = TimeSpan.FromSeconds(1);

		/// <summary>
		/// Installs a default filter so MessageFilter works before any caller initializes the log.
		/// </summary>
		static CcLog()
		{
			s_FloodMessageWriterThread = default;
			Initialize(new CcLogFilter());
		}


		public static EventFloodLimiter FloodLimiter { get; private set; }

		/// <summary>
		/// Builds a new limiter from the current MaxPerInterval and FloodInterval, so set those
		/// before calling.
		/// </summary>
		public static void Initialize(CcLogFilter filter)
		{
			FloodLimiter = new EventFloodLimiter();
			FloodLimiter.Flooded += HandleFlood;
			FloodLimiter.FloodInterval = FloodInterval;
			FloodLimiter.MaxPerInterval = MaxPerInterval;
			FloodLimiter.Start();
			s_GetLogFilterFunc = () => filter;
		}

		private static void LogCriticalMessage(String msg)
		{
			if (CriticalMessageLog.UnhandledExceptionLogFolder is { })
				CriticalMessageLog.ProcessLog(CriticalMessageLog.UnhandledExceptionLogFolder, msg);
			else
				Console.WriteLine(msg);
		}


		/// <summary>
		/// Each flooded key is always reported locally. A summary entry goes to the space only once
		/// a write has succeeded.
		/// </summary>
		private static void HandleFlood(EventFloodLimiter sender, EventFloodArgs args)
		{
			try
			{
				var messages = new List<CcLoggingRequest>();
				var info = s_FloodMessageSpaceInfo;
				var spaceProxy = info?.Item1;
				var routingId = info?.Item2 ?? 0;
				foreach (var floodEvent in args.FloodEvents)
				{
					LogCriticalMessage(
						$"Have message flooding.  Received {floodEvent.Count:N0} occurrences of {floodEvent.Key}");
					if (spaceProxy is { })
					{
						var originalMessage = (MessageLogEntry)floodEvent.Data;
						var priority = PriorityLevel.Error;
						// Floods of API messages are summarized at Verbose, all others at Error.
						if (originalMessage.DescriptorName == RuntimeMessageDescriptors.Api.Name)
							priority = PriorityLevel.Verbose;
						var request = new CcLoggingRequest(MessageLogEntry.Create(StandaloneServerMessageDescriptors.MessageFlood,
							floodEvent.Count, originalMessage.DescriptorName, originalMessage.EventId, priority,
							originalMessage.Module), routingId);
						messages.Add(request);
					}
				}

				if (spaceProxy is { })
				{
					// Only one writer thread runs at a time. While an earlier write is still
					// running, this batch is not sent to the space.
					if (s_FloodMessageWriterThread?.IsAlive != true)
					{
						s_FloodMessageWriterThread = ThreadUtilities.StartOnBackgroundThread(() =>
						{
							try
							{
								spaceProxy.WriteMultiple(messages.ToArray());
							}
							catch
							{
								// Later floods are reported only locally until LogEvent writes
								// successfully again.
								s_FloodMessageSpaceInfo = default;
							}
						});
					}
				}
			}
			catch (Exception e)
			{
				LogCriticalMessage("Error processing flooding " + e);
			}
		}

		public delegate CcLogFilter GetFilterFunc();
		private static GetFilterFunc s_GetLogFilterFunc = null;

		/// <summary>
		/// Replaces only the filter and keeps the existing flood limiter.
		/// </summary>
		public static void Initialize(GetFilterFunc getFilterFunc)
		{
			s_GetLogFilterFunc = getFilterFunc;
		}

		public static CcLogFilter MessageFilter
		{
			get
			{
				Debugging.AlwaysAssert(RuntimeClientServerInterface2_Net4Error.LogFilterFunctionNotSet,
					s_GetLogFilterFunc != null);
				return s_GetLogFilterFunc();
			}
		}

		public static String LogEvent(ISpaceProxy spaceProxy, Int32 routingId, LogMessageInitial eventObject,
			Boolean skipFiltering = false, ITransaction transaction = default)
		{
			Debugging.AlwaysAssert(
				RuntimeClientServerInterface2_Net4Error.NotInitialized, spaceProxy is { });
			Debugging.AlwaysAssert(RuntimeClientServerInterface2_Net4Error.DoNotHaveAnEventToLog, eventObject is { });
			// skipFiltering bypasses the priority and module filter but not flood limiting.
			// Priority must have a value.
			if (skipFiltering || IsLogEventLogged(eventObject.Priority.Value, eventObject.Module))
			{
				try
				{
					var floodInfo = eventObject as IEventFloodLimitable;

					// Read on every call, so changes apply without a restart. Unset variables keep
					// the current settings.
					var newFloodInterval = EnvironmentVariableUtils.GetSystemEnvironmentVariable(
						"EC_FLOOD_DETECTION_INTERVAL_SEC", (Int32)FloodInterval.TotalSeconds);
					var newFloodLimit = EnvironmentVariableUtils.GetSystemEnvironmentVariable("EC_FLOOD_DETECTION_LIMIT",
						FloodLimiter.MaxPerInterval);

					if (FloodLimiter.FloodInterval.TotalSeconds != newFloodInterval || FloodLimiter.MaxPerInterval != newFloodLimit)
					{
						// A zero or negative value leaves the limiter unchanged and lets this
						// event through unlimited. The value always differs from the positive
						// settings, so this happens on every call.
						if (newFloodInterval <= 0 || newFloodLimit <= 0)
						{
							floodInfo = default;
						}
						else
						{
							FloodLimiter.FloodInterval = TimeSpan.FromSeconds(newFloodInterval);
							FloodLimiter.MaxPerInterval = newFloodLimit;
						}
					}

					var messageFlooding = floodInfo is { } && FloodLimiter.IsFlooded(floodInfo);
					if (!messageFlooding)
					{
						var request = new CcLoggingRequest(eventObject, routingId);
						spaceProxy.Write(request, transaction);
						s_FloodMessageSpaceInfo = Tuple.Create(spaceProxy, routingId);
						return eventObject.EventId;
					}

					// Flooded, filtered and failed events all return null instead of an event id.
					return default;
				}
				catch (JavaException e)
				{
					Console.WriteLine(@"*** JavaException while queuing logging request: {0}", e.Message);
					Debugging.DebugMessage(true, @"*** JavaException while queuing logging request: {0}", e.Message);
					return default;
				}
				catch (Exception e)
				{
					Console.WriteLine(@"*** Error while queuing logging request: {0}. {1}", e.Message, eventObject);
					Debugging.DebugMessage(true, @"*** Error while queuing logging request: {0}. {1}", e.Message, eventObject);
					return default;
				}
			}

			return default;
		}

		public static Boolean IsLogEventLogged(PriorityLevel priorityLevel, String module) =>
			MessageFilter.IsLogEventLogged(priorityLevel, module);
	}
}
