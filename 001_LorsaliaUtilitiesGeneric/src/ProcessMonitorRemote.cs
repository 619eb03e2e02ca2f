using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Threading.Tasks;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Samples the Win32_Process statistics (ProcessFeatures) of chosen processes on a host at an
    /// interval and writes one CSV row per process and sample.
    /// </summary>
    public class ProcessMonitorRemote
    {
        public static readonly FeatureId<DateTime> SampleTime = FeatureId<DateTime>.Create("SampleTime");

        private string m_Host = "localhost";
        private string m_User;
        private string m_Password;
        private int m_IntervalSec = 60;
        private string m_SaveAs;

        public List<string> ProcessNamesOfInterest { get; } = new List<string>();
        public List<int> ProcessIdsOfInterest { get; } = new List<int>();

        /// <summary>
        /// Extra columns, filled by AddCustomFeatures for each row.
        /// </summary>
        public List<FeatureId> CustomFeatures { get; set; } = new List<FeatureId>();
        public event Action<FeatureSet> AddCustomFeatures;

        public IList<CommandLineOption> Options()
        {
            return CommandLineParser.Options(
                CommandLineOption.Create(this, () => m_Host, "Host whose processes are sampled"),
                CommandLineOption.Create(this, () => m_User, "User with WMI access to the host"),
                CommandLineOption.Create(this, () => m_Password, "Password of that user"),
                CommandLineOption.Create(this, () => m_IntervalSec, "Sample interval in seconds"),
                CommandLineOption.Create(this, () => m_SaveAs, "CSV file to write (console if not given)"));
        }

        private static List<FeatureId> ProcessFeatureIds()
        {
            return typeof(ProcessFeatures).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Select(f => f.GetValue(null)).OfType<FeatureId>().ToList();
        }

        /// <summary>
        /// Runs until the process ends.
        /// </summary>
        public Task MonitorAsync()
        {
            return Task.Run(() =>
            {
                var columns = new List<FeatureId> { SampleTime }.Concat(ProcessFeatureIds()).Concat(CustomFeatures).ToList();
                var writer = m_SaveAs == null ? Console.Out : new StreamWriter(m_SaveAs);
                bool header = true;
                for (;;)
                {
                    FeatureSet.SaveAsCsv(Sample(columns), writer, header, columns);
                    writer.Flush();
                    header = false;
                    ThreadUtilities.GuaranteedSleep(TimeSpan.FromSeconds(m_IntervalSec));
                }
            });
        }

        private List<FeatureSet> Sample(List<FeatureId> columns)
        {
            var now = DateTime.Now;
            var rows = new List<FeatureSet>();
            var wmiFeatures = columns.Except(CustomFeatures).Where(f => f != SampleTime).ToList();
            var scope = WmiUtils.ConnectToManagementScope(@"\\{0}\root\cimv2", m_Host, m_User, m_Password);
            using (var searcher = new ManagementObjectSearcher(scope, new ObjectQuery("SELECT * FROM Win32_Process")))
            {
                WmiUtils.WithManagementCollection(searcher, mo =>
                {
                    var name = System.IO.Path.GetFileNameWithoutExtension((string)mo["Name"]);
                    var pid = (int)(uint)mo["ProcessId"];
                    if (!ProcessIdsOfInterest.Contains(pid) && !ProcessNamesOfInterest.Any(n => n.Equals(name, StringComparison.OrdinalIgnoreCase)))
                    {
                        return;
                    }
                    var fs = new FeatureSet();
                    fs.Set(SampleTime, now);
                    foreach (var feature in wmiFeatures)
                    {
                        var value = mo.Properties.Cast<PropertyData>().FirstOrDefault(p => p.Name == feature.Name)?.Value;
                        if (value != null)
                        {
                            fs.Set(feature, feature.ValueType == typeof(DateTime)
                                ? ManagementDateTimeConverter.ToDateTime((string)value)
                                : Convert.ChangeType(value, feature.ValueType));
                        }
                    }
                    AddCustomFeatures?.Invoke(fs);
                    rows.Add(fs);
                });
            }
            return rows;
        }
    }
}
