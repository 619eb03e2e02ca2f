/*
 * Keeps a per-host snapshot of Windows services whose names match a regular expression, and offers
 * static helpers that start or stop named services across many hosts. Update queries the host,
 * builds a fresh ServiceMonitorServiceInfo for each matching service and swaps in a new
 * ServiceInfo dictionary. On any failure, or when a host error is passed in, only LastError
 * changes, and Elapsed is recorded either way. Status and StartMode read from whatever snapshot is
 * current. StopServices and StartServices both go through ProcessServices, which hands the host
 * list to ThreadUtilities.RunSimultaneously and reports every outcome as text through
 * messageHandler.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

#nullable enable
namespace Lorsalia.Utilities.Generic {
    /// <summary>
    /// Per host    
    /// </summary>
    public class ServiceMonitorHostInfo {
        /// <summary>
        /// Keyed by service name with the default case-sensitive comparer. Update assigns a new
        /// dictionary instead of editing this one, so a failed Update leaves the previous snapshot
        /// in place.
        /// </summary>
        public Dictionary<string, ServiceMonitorServiceInfo> ServiceInfo { get; set; } = new Dictionary<string, ServiceMonitorServiceInfo>();
        internal ServiceMonitorHostInfo(string host) {
            HostName = host;
        }
        public string HostName { get; private set; }
        public string? LastError { get; private set; }
        public TimeSpan Elapsed { get; private set; }
        /// <summary>
        /// Returns null when the name is not in the current snapshot, which is the case for every
        /// name before the first successful Update.
        /// </summary>
        public ServiceControllerStatus? Status(string serviceName) {
            ServiceMonitorServiceInfo? smsi = null;
            if(ServiceInfo.TryGetValue(serviceName,out smsi)) {
                return smsi.Status;
            }
            return null;
        }
        public ServiceStartMode? StartMode(string serviceName) {
            ServiceMonitorServiceInfo? smsi = null;
            if(ServiceInfo.TryGetValue(serviceName,out smsi)) {
                return smsi.StartMode;
            }
            return null;
        }
        /// <summary>
        /// If error, only sets LastError and leaves everything as is
        /// </summary>
        public void Update(string serviceRegex, string? hostError = null) {
            ServiceController[]? services = null;
            Stopwatch timer = Stopwatch.StartNew();
            try {
                // A caller-supplied host error skips the query entirely. The return still runs the
                // finally block, so Elapsed is overwritten with a near-zero time.
                if(hostError != null) {
                    LastError = hostError;
                    return;
                }
                services = ServiceController.GetServices(HostName);
                // IsMatch is unanchored, so a pattern like "Sql" keeps any service whose name
                // contains that text. An invalid pattern throws here and ends up in LastError.
                ServiceInfo = services.Where(s => Regex.IsMatch(s.ServiceName,serviceRegex))
                    .Select(s => new ServiceMonitorServiceInfo(this,s))
                    .ToDictionary(s => s.Name,s => s);
                LastError = null;
            }catch(Exception ex) {
                LastError = ex.InnerMessageOrMessage();
            }finally {
                Elapsed = timer.Elapsed;
                // Every controller from GetServices is disposed, including ones the regex filtered
                // out. The info objects copied status and start mode in their constructor and keep
                // no controller.
                if(services != null) {
                    foreach(var s in services)
                        s.Dispose();
                }
            }
        }    

        /// <param name="toRequest">List of Host and Services on it to stop</param>
        public static void StopServices(List<Tuple<string,List<string>>> toRequest,Action<string> messageHandler) {
            // includeDisabled is false, so a disabled service is reported by message rather than
            // stopped.
            ProcessServices(false,toRequest,
                s => {
                    s.Stop();
                    messageHandler($"Requested Stop of {s.ServiceName} on {s.MachineName}");
                },messageHandler);
        }
        public static void StartServices(List<Tuple<string,List<string>>> toRequest,Action<string> messageHandler) {
            ProcessServices(false,toRequest,
            s => {
                s.Start();
                messageHandler($"Requested Start of {s.ServiceName} on {s.MachineName}");
            },messageHandler);
        }
        /// <summary>
        /// Within one host, a failure on one service is reported and the loop moves to the next
        /// name. A failure listing the host's services is reported once and skips that host's whole
        /// list.
        /// </summary>
        private static void ProcessServices(bool includeDisabled,List<Tuple<string,List<string>>> toRequest,Action<ServiceController> action,Action<string> messageHandler) {
            ThreadUtilities.RunSimultaneously(16,toRequest,(item,n,m) => {
                string host = item.Item1;
                try {
                    List<string> toStart = item.Item2;
                    ServiceController[] servicesOnHost = ServiceController.GetServices(host);
                    foreach(var serviceName in toStart) {
                        // Matches ServiceName exactly and case-sensitively; display names are not
                        // compared.
                        ServiceController? sc = servicesOnHost.FirstOrDefault(rs => rs.ServiceName == serviceName);
                        if(sc != null) {
                            if(includeDisabled || ServiceControllerHelper.GetStartMode(sc) != ServiceStartMode.Disabled) {
                                try {
                                    action.Invoke(sc);
                                } catch(Exception ex) {
                                    messageHandler($"Unable to control {serviceName} on {host}: {ex.Message}");
                                }
                            } else {
                                messageHandler($"Service is disabled: {serviceName} on {host}");
                            }
                        } else {
                            messageHandler($"Cannot find {serviceName} of {host}");
                        }
                    }
                } catch(Exception ex) {
                    messageHandler($"Unable to access services on host {host}: {ex.Message}");
                }

            });
        }

    }
    
    /// <summary>
    /// Per Service
    /// </summary>
    public class ServiceMonitorServiceInfo {
        internal ServiceMonitorServiceInfo(ServiceMonitorHostInfo hostInfo,ServiceController sc) {
            Name = sc.ServiceName;
            LastError = null;
            Status = sc.Status;
            StartMode = sc.GetStartMode();
            HostInfo = hostInfo;
        }
        public string Name { get; private set; }
        public ServiceMonitorHostInfo HostInfo { get; private set; }
        public string? LastError { get; private set; }
        public ServiceControllerStatus Status { get; private set; }
        public ServiceStartMode StartMode { get; private set; }
    }
}
