/*
 * Writes messages to the Windows event log. Long text is split into pieces of at most 16000
 * characters, cut at a newline where possible, with one entry per piece. WriteToEventLog writes
 * through a named source, registered under the Application log if missing. LogToEventLog writes
 * through a service's own EventLog. Exceptions in these methods are swallowed, so a failed write
 * is silent.
 */
using System;
using System.Diagnostics;
using System.ServiceProcess;

namespace Lorsalia.Utilities.Generic
{
    public static class EventLogger
    {
        public static void WriteToEventLog(string cs, string message, EventLogEntryType eventLogEntryType, int eventId = 5)
        {
            try
            {
                if (!EventLog.SourceExists(cs))
                    EventLog.CreateEventSource(cs, "Application");

                int maxLength = 16000;

                int startIndex = 0;
                int counter = 0;
                // An empty message writes no entry at all.
                while (startIndex < message.Length)
                {
                    counter = counter + 1;
                    string messageCut;

                    int len = startIndex + maxLength;
                    
                    if (len >= message.Length)
                    {
                        messageCut = message.Substring(startIndex);
                        startIndex = message.Length;
                    }
                    else
                    {
                        // This searches backward from index len, inclusive. For a 20000-character
                        // message with a newline at 12000, the first piece is characters 0 to
                        // 11999, and the next piece starts at that newline.
                        int chopperIndex = message.LastIndexOf('\n', len);

                        // The <= covers a missing newline. It also covers a newline exactly at
                        // startIndex, left by the previous cut, which would otherwise give an
                        // empty piece and an endless loop; a hard cut at len is used instead.
                        if (chopperIndex <= startIndex)
                        {
                            chopperIndex = len;
                        }
                        
                        int length = chopperIndex - startIndex;
                        messageCut = message.Substring(startIndex, length);
                        startIndex += length;
                    }
                    // The first piece is written unchanged. Later pieces get a counter prefix such
                    // as "Details 2" plus a newline.
                    if (counter <= 1)
                        EventLog.WriteEntry(cs, messageCut, eventLogEntryType, eventId);
                    else
                        EventLog.WriteEntry(cs, "Details " + counter.ToString() + "\n" + messageCut, eventLogEntryType, eventId);

                }
            }
            catch (Exception) { }
        }
        
        /// <summary>
        /// Splits exactly as WriteToEventLog does, but writes through the service's EventLog. Later
        /// pieces are prefixed "Exception more details N".
        /// </summary>
        public static void LogToEventLog(ServiceBase serviceBase, string message, EventLogEntryType eventLogEntryType, int eventId = 4)
        {
            try
            {

                int maxLength = 16000;

                int startIndex = 0;
                int counter = 0;
                while (startIndex < message.Length)
                {
                    counter = counter + 1;
                    string messageCut;

                    int len = startIndex + maxLength;
                    if (len >= message.Length)
                    {
                        messageCut = message.Substring(startIndex);
                        startIndex = message.Length;
                    }
                    else
                    {
                        int chopperIndex = message.LastIndexOf('\n', len);

                        if (chopperIndex <= startIndex)
                        {
                            chopperIndex = len;
                        }

                        int length = chopperIndex - startIndex;
                        messageCut = message.Substring(startIndex, length);
                        startIndex += length;
                    }

                    if (counter <= 1)
                        serviceBase.EventLog.WriteEntry(messageCut, eventLogEntryType, eventId);
                    else
                        serviceBase.EventLog.WriteEntry("Exception more details " + counter.ToString() + "\n" + messageCut, eventLogEntryType, eventId);


                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Writes methodName as a Warning entry under eventId, swallowing any failure.
        /// </summary>
        public static void NoExceptionEventLog(ServiceBase serviceBase, Exception ex, string methodName, int eventId = 3)
        {
            try
            {
                serviceBase.EventLog.WriteEntry(methodName, EventLogEntryType.Warning, eventId);
            }
            catch (Exception) { }
        }
    }
}
