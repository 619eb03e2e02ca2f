/*
 * Carries the status of an access server as a serializable record: host flags, service state and
 * name, configured versus working ports, and collected errors. DummyInfo builds one of two fixed
 * results. AddError lets callers append errors without first creating the list.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using Lorsalia.Utilities.Generic;

namespace  Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility(isCppAlso:true)]
    [CppJsonQt]
    public class AccessServerInfo
    {
        /// <summary>
        /// Each member's integer value is the port number itself, so casting First to int gives
        /// 8080.
        /// </summary>
        public enum DefaultPorts
        {
            First = 8080,
            Second = 3399
        }
        /// <summary>
        /// With true, returns an OK info marked local and running, with matching configured and
        /// working ports. With false, returns only an Error state and an empty error list, and
        /// every other property stays null.
        /// </summary>
        public static AccessServerInfo DummyInfo(bool isAvailable)
        {
            return isAvailable
                ? new AccessServerInfo
                {
                    IsLocal = true,
                    Is64bitOS = false,
                    AccessServerInfoState = AccessServerInfoState.OK,
                    ServiceControllerStatus = System.ServiceProcess.ServiceControllerStatus.Running,
                    ServiceName = "Kishkush Be Labush",
                    ConfiguredPorts = new ushort[] {123, 456},
                    WorkingPorts = new ushort[] {123, 456}
                }
                : new AccessServerInfo {AccessServerInfoState = AccessServerInfoState.Error, Errors = new List<string>()};
        }

        public string Hostname { get; set; }

        public bool? IsLocal { get; set; }

        public bool? Is64bitOS { get; set; }

        public AccessServerInfoState AccessServerInfoState { get; set; }
        public List<string> Errors { get; set; }

        /// <summary>
        /// Asserts the text is non-empty, creates Errors on first use so a null list is fine, then
        /// appends; duplicates are kept.
        /// </summary>
        public void AddError(string text)
        {
            DebuggingNoTranslate.AlwaysAssert(!string.IsNullOrEmpty(text));

            if (Errors == null)
                Errors = new List<string>();

            Errors.Add(text);
        }
        public ServiceControllerStatus? ServiceControllerStatus { get; set; }

        public bool? Is64bitService { get; set; }

        public string ServiceName { get; set; }

        public ushort[] ConfiguredPorts { get; set; }

        public ushort[] WorkingPorts { get; set; }

        public SortedList<string, string> Current { get; set; }
    }
}
