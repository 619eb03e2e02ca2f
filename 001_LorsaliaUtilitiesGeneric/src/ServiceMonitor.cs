using System;
using System.Collections.Generic;
using System.Linq;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// The services whose names match a regex, on several hosts.
    /// </summary>
    public class ServiceMonitor : IDisposable
    {
        private readonly string m_ServiceRegex;

        public ServiceMonitor(string serviceRegex, IEnumerable<string> hosts)
        {
            m_ServiceRegex = serviceRegex;
            Hosts = hosts.Distinct(StringComparer.OrdinalIgnoreCase).ToDictionary(h => h, h => new ServiceMonitorHostInfo(h));
        }

        public Dictionary<string, ServiceMonitorHostInfo> Hosts { get; private set; }

        /// <summary>
        /// The names of the matching services found on any host, sorted.
        /// </summary>
        public IList<string> ServiceNames { get; private set; } = new List<string>();

        /// <summary>
        /// Queries every host, 16 at a time; a host that fails only records its error.
        /// </summary>
        public void Update()
        {
            ThreadUtilities.RunSimultaneously(16, Hosts.Values.ToList(), (host, n, m) => host.Update(m_ServiceRegex));
            ServiceNames = Hosts.Values.SelectMany(h => h.ServiceInfo.Keys).Distinct().OrderBy(s => s).ToList();
        }

        public void Dispose()
        {
        }
    }
}
