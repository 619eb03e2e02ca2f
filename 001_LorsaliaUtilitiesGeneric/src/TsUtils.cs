using System;
using Lorsalia.Utilities.Generic;
using System.Xml.Linq;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace Lorsalia.Utilities.Generic
{
    public static class TsUtils
    {
        /// <summary>
        /// Holds one lock object per session id. Entries are never removed, so the dictionary grows
        /// with every distinct session seen.
        /// </summary>
        private static Dictionary<int, object> s_Locks = new Dictionary<int, object>();

        /// <summary>
        /// The OS version is computed once, on first use, and reused for every request.
        /// </summary>
        private static Lazy<string> s_OsVersionStringLazy =
            new Lazy<string>(() => SystemInformationClassFactory.GetSystemInformation().OsVersionNumber().ToString());

        private static string s_OsVersionString { get { return s_OsVersionStringLazy.Value; } }

        private static void VerboseDebugLog(bool isVerbose, string format, params object[] args)
        {
            DebuggingNoTranslate.OutputDebugString(isVerbose, "Terminal Services " + format, args);
        }

        /// <summary>
        /// Returns null if the client has not opened this channel or if the exchange fails in any
        /// way.
        /// </summary>
        public static XDocument GetDataFromLorsaliaRdpChannel(int rdpSessionId, ITerminalServerInfo tsInfo, bool verbose, string version)
        {
            const string channelName = "ERICOMZ";
            var docToSend =
                new XDocument(new XElement("RemoteAgent",
                    new XElement("Version", version),
                    new XElement("OSVersion", s_OsVersionString)));
            return VirtualChannelSendXmlAndGetReply(channelName, rdpSessionId, tsInfo, verbose, docToSend);
        }

        public static XDocument GetDataFromAuthenticationChannel(int rdpSessionId, 
            ITerminalServerInfo tsInfo, 
            bool verbose, 
            string version,
            string supportedLoginTypes)
        {
            const string channelName = "ERICOMT";
            var docToSend =
                new XDocument(
                    new XElement("AuthenticationRequest", 
                    new XElement("Originator", "AuthAgent"),                        
                    new XElement("Version", version),
                    new XElement("SupportedLoginTypes", supportedLoginTypes)));
            return VirtualChannelSendXmlAndGetReply(channelName, rdpSessionId, tsInfo, verbose, docToSend);
        }

        /// <summary>
        /// Only one exchange per session runs at a time. The cast throws for any other
        /// ITerminalServerInfo, before the try block is entered.
        /// </summary>
        public static XDocument VirtualChannelSendXmlAndGetReply(string channelName, int rdpSessionId, 
            ITerminalServerInfo tsInfo, bool verbose, XDocument docToSend)
        {
            var tsInfoWindows = (TerminalServerInfoWindows)tsInfo;
            VerboseDebugLog(verbose, "VirtualChannel: Getting information from RDP client via virtual channel {0}", channelName);
            var channelHandle = IntPtr.Zero;

            object l;
            // The dictionary is locked only long enough to fetch the per-session lock. Different
            // sessions can then talk in parallel, while requests on the same session cannot
            // interleave their replies.
            lock (s_Locks)
            {
                if (!s_Locks.ContainsKey(rdpSessionId))
                {
                    s_Locks[rdpSessionId] = new object();
                }
                l = s_Locks[rdpSessionId];
            }
            lock (l)
            {
                try
                {
                    channelHandle = tsInfoWindows.WTSVirtualChannelOpen(rdpSessionId, channelName);
                    if (channelHandle == IntPtr.Zero)
                    {
                        VerboseDebugLog(verbose, "VirtualChannel: Failed opening {0}", channelName);
                        return null;
                    }

                    VerboseDebugLog(verbose, "VirtualChannel: Succeeded opening {0}", channelName);
                    // The request is sent as UTF-16LE without a byte-order mark, and the reply is
                    // decoded the same way.
                    var bytes = Encoding.Unicode.GetBytes(docToSend.ToString());
                    var writeCount = 0;

                    if (!TerminalServerInfoWindows.WTSVirtualChannelWrite(channelHandle, bytes, bytes.Length, ref writeCount))
                    {
                        VerboseDebugLog(verbose, "VirtualChannel: failed writing to {0}", channelName);
                        return null;
                    }

                    // A short write counts as failure; nothing is resent.
                    if (writeCount != bytes.Length)
                    {
                        VerboseDebugLog(verbose, "VirtualChannel: failed writing {0} byte to {1}", bytes.Length, channelName);
                        return null;
                    }

                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        // The reply may arrive in several chunks. Each read waits up to 5000 ms
                        // and, on a read that returns nothing, the exchange ends with null.
                        byte[] readBuffer = new byte[2000];
                        while (true)
                        {
                            var readCount = 0;
                            if (!TerminalServerInfoWindows.WTSVirtualChannelRead(channelHandle, 5000, readBuffer, readBuffer.Length, ref readCount))
                            {
                                VerboseDebugLog(verbose, "VirtualChannel: failed reading from {0}", channelName);
                                return null;
                            }

                            if (readCount == 0)
                            {
                                VerboseDebugLog(verbose, "VirtualChannel: failed reading bytes from to {0}", channelName);
                                return null;
                            }

                            VerboseDebugLog(verbose, "VirtualChannel: Read {0} bytes from {1}", readCount, channelName);
                            memoryStream.Write(readBuffer, 0, readCount);
                            // The whole buffer is decoded and parsed again after each chunk until
                            // it forms a complete document. For example, reads of 2000 and 1200
                            // bytes give 1600 characters, and the parse succeeds only after the
                            // second read.
                            var data = Encoding.Unicode.GetString(memoryStream.GetBuffer(), 0, (int)memoryStream.Length);
                            VerboseDebugLog(verbose, "VirtualChannel: Read Value: '{0}'", data);

                            try
                            {
                                return XDocument.Parse(data);
                            }
                            catch (Exception)
                            {
                                VerboseDebugLog(verbose, "VirtualChannel: Data is partial");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    VerboseDebugLog(verbose, "VirtualChannel: Unexpected Error occurred while trying to read from {0}. Reason: {1}", channelName, ex.Message);
                    return null;
                }
                finally
                {
                    // Runs on every early return, so the channel is always closed.
                    if (channelHandle != IntPtr.Zero)
                    {
                        TerminalServerInfoWindows.WTSVirtualChannelClose(channelHandle);
                    }
                }
            }
        }
    }
}
