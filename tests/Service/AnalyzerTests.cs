using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Linq;
using Lorsalia.Connect.PreInstallationCheckUtilities;
using Xunit;

namespace Tests.Service
{
    // 006's Analyzer over result XML as the prechecker builds it. The Analyzer is internal and its rules are private
    // methods; they are reached one by one by reflection because under Mono the full AnalyzeResult also needs an
    // InstallationPrechecker, whose WPF field cannot be loaded here (the database, service and directory rules read
    // it). The environment and WMI rules and the summary run here.
    public class AnalyzerTests
    {
        private const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance;
        private static readonly Type s_Analyzer = typeof(AnalysisResult).Assembly.GetType("Lorsalia.Connect.PreInstallationCheckUtilities.Analyzer");

        private static List<AnalysisResult> Analyze(string method, XDocument doc)
        {
            // As built with a null prechecker: the constructor only stores it, and passing null through reflection
            // would make Mono load the prechecker's type.
            var analyzer = FormatterServices.GetUninitializedObject(s_Analyzer);
            return (List<AnalysisResult>)s_Analyzer.GetMethod(method, Any).Invoke(analyzer, new object[] { doc });
        }

        private static TestResult Summary(params TestResult[] results)
        {
            var list = results.Select(r => new AnalysisResult("x") { Result = r }).ToList();
            return (TestResult)s_Analyzer.GetMethod("ComputePrecheckResult", Any).Invoke(null, new object[] { list });
        }

        private static XElement Test(string name, bool succeeded, params object[] items)
        {
            return new XElement("TestData", new XAttribute("name", name), items, new XElement("Succeeded", succeeded));
        }

        private static XDocument Results(params XElement[] sets)
        {
            return new XDocument(new XElement("TestDataSets", sets));
        }

        private static XDocument HostAndMemory(bool hostFound, int memoryKb, int cpus)
        {
            return Results(
                new XElement("TestDataSet", new XAttribute("name", "Environment"),
                    Test("HostIdentifyingInfo", true, new XElement("HostIdentifyingInfoFound", hostFound))),
                new XElement("TestDataSet", new XAttribute("name", "WMITests"),
                    Test("WMIIsRunning", true, new XElement("SystemInformation", new XElement("SystemInformation",
                        new XElement("TotalPhysicalMemory", memoryKb), new XElement("NumberOfLogicalProcessors", cpus))))));
        }

        [Theory]
        [InlineData(8388608, TestResult.Passed)]   // 8 GB
        [InlineData(6291456, TestResult.Warning)]  // 6 GB: under 6.5
        [InlineData(3774874, TestResult.Failed)]   // 3.6 GB: under 3.8
        public void EnvironmentMemoryThresholds(int memoryKb, TestResult expected)
        {
            var env = Analyze("AnalyzeEnvironment", HostAndMemory(true, memoryKb, 8)).Single();
            Assert.Equal(AnalysisName.Environment, env.Name);
            Assert.Equal(expected, env.Result);
        }

        [Fact]
        public void FewProcessorsWarnButAnUnknownHostStillFails()
        {
            Assert.Equal(TestResult.Warning, Analyze("AnalyzeEnvironment", HostAndMemory(true, 8388608, 2)).Single().Result);
            var env = Analyze("AnalyzeEnvironment", HostAndMemory(false, 8388608, 2)).Single();
            Assert.Equal(TestResult.Failed, env.Result);
            Assert.Contains("identifying information", env.Analysis);
            Assert.Contains("at least 4 processors", env.Analysis);
        }

        [Fact]
        public void MissingTestSetsLeaveTheEnvironmentAndWmiNotRun()
        {
            Assert.Equal(TestResult.NotRun, Analyze("AnalyzeEnvironment", Results()).Single().Result);
            var wmi = Analyze("AnalyzeWMI", Results(new XElement("TestDataSet", new XAttribute("name", "WMITests"),
                Test("WMIIsRunning", false, new XElement("Message", "RPC server unavailable. "))))).Single();
            Assert.Equal(TestResult.Failed, wmi.Result);
            Assert.Equal("RPC server unavailable. Unable to use WMI service", wmi.Analysis);
        }

        [Fact]
        public void SummaryPrecedenceIsFailedThenNotRunThenWarningThenPassed()
        {
            Assert.Equal(TestResult.Failed, Summary(TestResult.Passed, TestResult.NotRun, TestResult.Warning, TestResult.Failed));
            Assert.Equal(TestResult.NotRun, Summary(TestResult.Warning, TestResult.NotRun, TestResult.Passed));
            Assert.Equal(TestResult.Warning, Summary(TestResult.Passed, TestResult.NotApplicable, TestResult.Warning));
            Assert.Equal(TestResult.Passed, Summary(TestResult.NotApplicable));
            Assert.Equal(TestResult.NotRun, Summary());
        }
    }
}
