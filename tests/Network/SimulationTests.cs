/*
 * Hosts implement ISimulationObject, and each one starts a chain of Step events one virtual minute
 * apart. A step can fail either when it is called or when its result is enumerated. Run sets every
 * start time from the virtual clock and runs SimulationManager to the end, with output captured
 * and no key presses. The tests check the order of steps, the final statuses, and what
 * AbortSimulationObject does to failing and healthy objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lorsalia.Utilities.Generic;
using Xunit;

namespace Tests.Network
{
    // A run of SimulationManager on a fast virtual clock: each object walks a chain of events.
    public class SimulationTests
    {
        /// <summary>
        /// Steps is the length of the chain and FailAt is the index of the step that fails, with -1
        /// meaning none. FailWhenRead moves the throw into enumeration of the returned events. Done
        /// records each step that completed.
        /// </summary>
        private class Host : ISimulationObject
        {
            public string Name { get; set; }
            public SimulationObjectStatus Status { get; set; }
            public int Steps;
            public int FailAt = -1;
            public bool FailWhenRead;
            public List<int> Done = new List<int>();
            public DateTime Start;
            /// <summary>
            /// Every chain begins with step 0 at the Start time that Run sets.
            /// </summary>
            public IEnumerable<ISimulationEvent> InitialEvents() { return new[] { new Step(this, Start, 0) }; }
        }

        private class Step : ISimulationEvent
        {
            private readonly Host m_Host;
            private readonly int m_N;
            public Step(Host host, DateTime at, int n) { m_Host = host; EventTime = at; m_N = n; }
            public ISimulationObject SimObject { get { return m_Host; } }
            public DateTime EventTime { get; }
            public IEnumerable<ISimulationEvent> Simulate()
            {
                // With FailWhenRead, Simulate returns a lazy sequence that throws only when the
                // manager reads it. Both ways of failing must abort the object.
                if (m_N == m_Host.FailAt)
                    return m_Host.FailWhenRead ? new[] { 0 }.Select<int, ISimulationEvent>(_ => throw new InvalidOperationException("step failed"))
                                               : throw new InvalidOperationException("step failed");
                m_Host.Done.Add(m_N);
                // Each step schedules the next one a virtual minute later. The last step returns
                // an empty array, which ends the object's chain.
                return m_N + 1 < m_Host.Steps ? new[] { new Step(m_Host, EventTime.AddMinutes(1), m_N + 1) } : new Step[0];
            }
        }

        /// <summary>
        /// KeyAvailable is always false, so the manager never calls ReadKey, which would throw.
        /// </summary>
        private class NoKeys : IConsoleKeyPress
        {
            public bool KeyAvailable { get { return false; } }
            public ConsoleKeyInfo ReadKey(bool intercept) { throw new InvalidOperationException(); }
        }

        private static List<Host> Run(SimulationErrorContinuationMode mode, params Host[] hosts)
        {
            // Starting every host a virtual minute ahead places its first event after the clock's
            // current time.
            var clock = new TimeBaseTimeProvider(DateTime.UtcNow, 6000);   // one virtual minute = 10 ms
            foreach (var h in hosts)
                h.Start = clock.UtcNow.AddMinutes(1);
            // Out is redirected to a StringWriter so that the verbose trace stays off the console.
            // The using block disposes the manager once the run returns.
            using (var mgr = new SimulationManager { Out = new StringWriter(), ErrorContinuationMode = mode })
                mgr.RunSimulation("t", hosts.Cast<ISimulationObject>().ToList(), clock, 2, SimulationTraceLevelOption.Verbose, new NoKeys());
            return hosts.ToList();
        }

        [Fact]
        public void EveryObjectRunsItsEventChainInOrder()
        {
            var hosts = Run(SimulationErrorContinuationMode.AbortSimulation,
                new Host { Name = "a", Steps = 3 }, new Host { Name = "b", Steps = 2 }, new Host { Name = "c", Steps = 4 });
            Assert.Equal(new[] { 0, 1, 2 }, hosts[0].Done);
            Assert.Equal(new[] { 0, 1 }, hosts[1].Done);
            Assert.Equal(new[] { 0, 1, 2, 3 }, hosts[2].Done);
            Assert.All(hosts, h => Assert.Equal(SimulationObjectStatus.Done, h.Status));
        }

        [Fact]
        public void AFailingEventAbortsOnlyItsObjectWhenSoConfigured()
        {
            var hosts = Run(SimulationErrorContinuationMode.AbortSimulationObject,
                new Host { Name = "bad", Steps = 4, FailAt = 1 }, new Host { Name = "good", Steps = 3 },
                new Host { Name = "lazy", Steps = 4, FailAt = 1, FailWhenRead = true });
            // bad completes step 0 and fails at step 1, so its chain stops and it is Aborted. lazy
            // ends the same way through enumeration, and good still runs all three steps.
            Assert.Equal(new[] { 0 }, hosts[0].Done);
            Assert.Equal(SimulationObjectStatus.Aborted, hosts[0].Status);
            Assert.Equal(SimulationObjectStatus.Aborted, hosts[2].Status);
            Assert.Equal(new[] { 0, 1, 2 }, hosts[1].Done);
            Assert.Equal(SimulationObjectStatus.Done, hosts[1].Status);
        }
    }
}
