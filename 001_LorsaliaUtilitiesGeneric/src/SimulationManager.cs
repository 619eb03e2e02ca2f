/*
 * Runs a discrete-event simulation paced by an ITimeProvider clock. RunSimulation splits the
 * objects into chunks and gives each chunk its own Simulation, with a private time-ordered event
 * queue, on a long-running task. It also starts a SimulationMonitor task that reports progress
 * every five seconds. Each Simulation pops its earliest event, waits until the clock reaches that
 * event's time, calls Simulate, queues the events it returns and reports counts and lateness to
 * the shared monitor. Exceptions from Simulate go to ErrorHandler, whose returned mode aborts
 * everything, aborts one object or continues, and one shared cancellation token stops every loop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

#nullable enable
namespace Lorsalia.Utilities.Generic {
    #region Simulation
    /// <summary>
    /// Simple class to manage running a simulation
    /// </summary>
    /// <example>
    /// 
    /// class SomeSimEvent : ISimulationEvent {
    ///   public DateTime EventTime {get;set;}
    ///   public ISimulationObject SimObject {get;set;}
    ///   public IEnumerable<ISimulationEvent> Simulate() {
    ///      // do something like send a command to the SimulationObject or create another
    ///      // event like SomeOtherSimEvent maybe by calling SimObject.NextEvent()
    ///      return new ISimulationEvent[0];    // Simulate(0 this event should be complete and shouldn't happen again
    ///   }
    ///   public string GetEventName() { return "Event-A"; }
    /// }
    /// class MySimulationObject : ISimulationObject {
    ///   public string Name {get;set;}
    ///   public string GetEventName() { return "MyObj"; }
    ///   public SimulationObjectStatus Status {get;set;}
    ///   public IEnumerable<ISimulationEvent> InitialEvents() { return new ISimulationEvent[0]; }
    /// }
    /// class Program {
    ///    static void Main(String[] args) {
    ///      SimulationManager mgr = new SimulationManager();
    ///      ISimulationObject so = new MySimulationObject() { Name = "MyURL" };
    ///      mgr.RunSimulation("My Simluation",new List<ISimulationObject>{so},new TestHost(),4,SimulationTraceLevelOption.Verbose);
    ///    }
    /// }
    /// </example>
    public enum SimulationErrorContinuationMode { AbortSimulation, AbortSimulationObject, Continue };
    public class SimulationManager : IDisposable {
        #region Members and Properties
        /// <summary>
        /// Created anew by each RunSimulation and shared by the monitor and every Simulation;
        /// cancelling it ends their loops.
        /// </summary>
        private CancellationTokenSource? m_CancellationSource;
        /// <summary>
        /// Set by RunSimulation. AbortAllObjects and HandleException dereference it, so they rely
        /// on a run having started.
        /// </summary>
        private List<ISimulationObject>? m_AllSimlationObjects;
        protected bool m_Disposed;
        public TextWriter Out { get; set; }
        /// <summary>
        /// Starts as DefaultErrorHandler, which logs to Out and returns ErrorContinuationMode,
        /// itself AbortSimulation unless changed.
        /// </summary>
        public ErrorContinuationFunction ErrorHandler { get; set; }
        /// <summary>
        /// When set, the monitor sends its status reports here instead of writing them to Out.
        /// </summary>
        public StatusMessageHandlerFunction? StatusMessageHandler { get; set; }
        public SimulationErrorContinuationMode DefaultErrorHandler(ISimulationEvent simEvent, Exception ex) {
            Out.WriteLine("Error in ISimulationEvent on {0} processing {1}.  {2}",
                simEvent.SimObject.Name,simEvent,ex);
            return ErrorContinuationMode;
        }

        public SimulationErrorContinuationMode ErrorContinuationMode { get; set; }

        #endregion

        public SimulationManager() {
            ErrorContinuationMode = SimulationErrorContinuationMode.AbortSimulation;
            ErrorHandler = DefaultErrorHandler;
            Out = Console.Out;
        }

        public void RunSimulation(string name,List<ISimulationObject> objects,ITimeProvider provider,int numberThreads,SimulationTraceLevelOption traceLevel,IConsoleKeyPress? consoleInput = null) {
            using(Timed.Block("RunSimulation")) {
                int offset = 0;
                m_AllSimlationObjects = objects;
                Task? monitorTask = null;
                List<Task> simTasks = new List<Task>();
                try {


                    m_CancellationSource = new CancellationTokenSource();
                    var monitor = new SimulationMonitor(this,m_CancellationSource.Token,provider,consoleInput ?? new ConsoleKeyReader());
                    monitor.Out = Out;
                    // Created but not started yet, because the monitor's Q-key dump dereferences
                    // AllSimulations, which is only assigned once every Simulation exists.
                    monitorTask = new Task(() => {
                        monitor.Run();
                    },m_CancellationSource.Token,TaskCreationOptions.LongRunning);

                    foreach(var obj in objects) {
                        // Statuses are set before any task starts because a Simulation discards
                        // events whose object is not Running.
                        obj.Status = SimulationObjectStatus.Running;
                    }

                    List<Simulation> allSimulations = new List<Simulation>();
                    foreach(var chunk in objects.PartitionIntoNumberChunks<ISimulationObject>(numberThreads)) {
                        // An empty chunk ends the loop, so no Simulation is created for it or for
                        // any chunk after it.
                        if(chunk.Count() == 0) {
                            break;
                        }
                        // Names carry the 1-based object range of the chunk: with a first chunk of
                        // 4 objects and a second of 3, they are name-00001-00004 and
                        // name-00005-00007.
                        var sim = new Simulation(this,$"{name}-{offset + 1:D5}-{offset + chunk.Count():D5}",chunk,
                            provider,monitor,m_CancellationSource.Token);
                        sim.Out = Out;
                        offset += chunk.Count();
                        sim.TraceLevel = traceLevel;
                        allSimulations.Add(sim);
                        simTasks.Add(new Task(() => {
                            sim.Run();
                        },TaskCreationOptions.LongRunning));
                    }
                    monitor.AllSimulations = allSimulations;
                    monitorTask.Start();
                    foreach(var task in simTasks) {
                        task.Start();
                    }
                    Task.WaitAll(simTasks.ToArray());
                    // The monitor loops until the token is cancelled, so Cancel must come before
                    // waiting on it or the Wait below never returns.
                    m_CancellationSource.Cancel();
                    monitorTask.Wait();
                    foreach(var obj in objects) {    // if not aborted
                        if(obj.Status == SimulationObjectStatus.Running) {
                            obj.Status = SimulationObjectStatus.Done;
                        }
                    }
                } finally {
                    // Repeats the cancel and wait so the monitor stops even when something above
                    // threw. Exceptions from Wait are swallowed here.
                    if(monitorTask != null) {
                        m_CancellationSource?.Cancel();
                        try {
                            monitorTask.Wait();
                        } catch { }
                        monitorTask.Dispose();
                    }
                    simTasks.ForEach(t => t.Dispose());

                    if(m_CancellationSource != null) {
                        m_CancellationSource.Dispose();
                    }
                }
            }
        }

        public void AbortSimulation() {
            AbortAllObjects();
        }
        /// <summary>
        /// Marks every object Aborted and cancels the shared token. Simulations then stop through
        /// either their status check or their cancellation check.
        /// </summary>
        internal void AbortAllObjects() {
            Out.WriteLine("Aborting all simulation objects");
            foreach(var obj in m_AllSimlationObjects!) {
                obj.Status = SimulationObjectStatus.Aborted;
            }
            m_CancellationSource!.Cancel();
        }
        internal void HandleException(ISimulationEvent thisEvent,Exception ex) {
            // Runs on the Simulation thread that caught the exception, so a custom ErrorHandler
            // may be called from several threads at once.
            SimulationErrorContinuationMode mode = ErrorHandler.Invoke(thisEvent,ex);
            switch(mode) {
                case SimulationErrorContinuationMode.AbortSimulation:
                    AbortAllObjects();
                    break;
                case SimulationErrorContinuationMode.AbortSimulationObject:
                    thisEvent.SimObject.Status = SimulationObjectStatus.Aborted;
                    // When the last Running object is aborted, the token is cancelled so the
                    // monitor and any simulation still waiting exit. For example, with three
                    // objects of which two are already Aborted, aborting the third cancels.
                    if(m_AllSimlationObjects!.All(s => s.Status != SimulationObjectStatus.Running)) {
                        Out.WriteLine("All objects have had an error!");
                        m_CancellationSource!.Cancel();
                    }
                    break;
                // Continue leaves the object Running; the failed event just yields no new events.
                case SimulationErrorContinuationMode.Continue:
                    break;
            }
        }

        #region IDisposable
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        ~SimulationManager() {
            Dispose(false);
        }
        /// <summary>
        /// Only the token source is released, and only when called from Dispose, since the
        /// finalizer path must not touch other managed objects.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if(!m_Disposed) {
                m_Disposed = true;
                if(disposing) {
                    if(m_CancellationSource != null) {
                        m_CancellationSource.Dispose();
                    }
                }
            }
        }
        #endregion
    }
    /// <summary>
    /// Aggregates progress from all Simulation threads. Numeric counters change through
    /// Interlocked, and the per-type event counts and last event time are guarded by locking
    /// m_EventCounts.
    /// </summary>
    internal class SimulationMonitor {
        #region Members and Properties
        long m_NumberEvents;
        long m_TotalDelayMs;
        long m_QueuedEvents;

        internal TextWriter Out;
        DateTime m_LastEventTime;
        CancellationToken m_CancelToken;
        SimulationManager m_Manager;
        IDictionary<string,int> m_EventCounts = new Dictionary<string,int>();
        internal ITimeProvider Provider { get; set; }
        IConsoleKeyPress m_ConsoleInput;
        #endregion
        internal void ProcessedEvent(ISimulationEvent? ev,long totalDelayMs,long addEvents) {
            Interlocked.Add(ref m_TotalDelayMs,totalDelayMs);
            // m_QueuedEvents is a net count: initial events arrive with ev null and add their
            // count, while each processed event removes itself and adds its follow-ups. For
            // example, 3 initial events followed by one event that returns 2 leaves 3 + 2 - 1 = 4.
            Interlocked.Add(ref m_QueuedEvents,addEvents - (ev == null ? 0 : 1));
            if(ev != null) {
                // Counts are keyed by the event's runtime class name.
                string evName = ev.GetType().Name;
                Interlocked.Increment(ref m_NumberEvents);
                lock(m_EventCounts) {
                    if(!m_EventCounts.ContainsKey(evName)) {
                        m_EventCounts[evName] = 0;
                    }
                    m_EventCounts[ev.GetType().Name]++;
                    m_LastEventTime = ev.EventTime;
                }
            }
        }
        internal SimulationMonitor(SimulationManager mgr,CancellationToken cancelToken,ITimeProvider provider,IConsoleKeyPress consoleInput) {
            m_CancelToken = cancelToken;
            m_Manager = mgr;
            Provider = provider;
            m_ConsoleInput = consoleInput;
        }
        public List<Simulation>? AllSimulations { get; set; }
        internal void Run() {
            var timer = Stopwatch.StartNew();
            DateTime startTime = Provider.UtcNow;
            Out.WriteLine("Start simulation at simulation time {0}.",Provider.UtcNow);
            long lastTotalDelay = 0;
            long lastNumberEvents = 0;
            // Builds one report line plus per-type counts. It captures lastTotalDelay and
            // lastNumberEvents so each call can compute a recent average.
            Action<string> showMsg = prefix => {
                double avgDelayMinutes = 0;
                long totalDelayMs = m_TotalDelayMs;
                long realNumberEvents = m_NumberEvents;
                if(realNumberEvents > 0) {
                    // Average lateness in minutes over all events: e.g. 120,000 ms of total delay
                    // across 4 events gives 120000 / 240000 = 0.5 min.
                    avgDelayMinutes = totalDelayMs / (realNumberEvents * 1000.0 * 60.0);
                }
                double recentAvgDelay = 0;
                if(realNumberEvents != lastNumberEvents) {
                    // Average over only the events processed since the previous report; stays 0
                    // when none were processed.
                    recentAvgDelay = (totalDelayMs - lastTotalDelay) / ((realNumberEvents - lastNumberEvents) * 1000.0 * 60.0);
                }
                using(var msg = new StringWriter()) {
                    msg.WriteLine("{0} {1:N1} min sim time ({2:T}). {4:N1} realtime. {3:N0} events ({7:N0} queued). Avg delay {5:N1} min ({6:n1} recent). Last {8:T}",
                        prefix,(Provider.UtcNow - startTime).TotalMinutes,Provider.UtcNow,m_NumberEvents,timer.Elapsed.TotalMinutes,avgDelayMinutes,recentAvgDelay,m_QueuedEvents,m_LastEventTime);
                    lock(m_EventCounts) {
                        msg.Write("  ");
                        foreach(var item in m_EventCounts) {
                            msg.Write("{0} {1:N0}; ",item.Key,item.Value);
                        }
                        msg.WriteLine();
                    }
                    if(m_Manager.StatusMessageHandler != null) {
                        m_Manager.StatusMessageHandler.Invoke(msg.ToString());
                    } else {
                        Out.WriteLine(msg.ToString());
                    }
                }
                lastTotalDelay = m_TotalDelayMs;
                lastNumberEvents = m_NumberEvents;
            };
                            
            while(true) {
                try {
                    // Sleeps five seconds or until cancellation. Wait throws when the delay is
                    // cancelled, and that is swallowed so the flag below decides.
                    Task.Delay(5000,m_CancelToken).Wait();
                } catch { }
                if(m_CancelToken.IsCancellationRequested) {
                    break;
                }

                showMsg("Running: ");
                // Pressing Q dumps up to the 20 earliest events across all simulations, reading
                // each simulation's queues under its own m_Events lock.
                if(m_ConsoleInput.KeyAvailable) {
                    ConsoleKeyInfo read = m_ConsoleInput.ReadKey(false);
                    if(read.Key == ConsoleKey.Q) {
                        Out.WriteLine("Show all queues");
                        List<ISimulationEvent> allEvents = new List<ISimulationEvent>();
                        foreach(var sim in AllSimulations!) {
                            lock(sim.m_Events) {
                                foreach(var queue in sim.m_Events.Values.ToArray()) {
                                    allEvents.AddRange(queue);
                                }
                            }
                        }
                        Out.WriteLine("At {0} have {1:N0}",Provider.UtcNow,allEvents.Count());
                        allEvents = allEvents.OrderBy(e => e.EventTime).ToList();
                        for(int i = 0;i < Math.Min(allEvents.Count(),20);i++) {
                            Out.WriteLine("{0} {1}",allEvents[i].EventTime,allEvents[i].GetType().Name);
                        }
                    }
                }
            }

            // Printed once after cancellation with the "Complete: " prefix, so even a run shorter
            // than five seconds produces one report.
            showMsg("Complete: ");
        }
    }

    /// <summary>
    /// Runs the event loop for one chunk of objects on its own thread. The monitor also reads its
    /// event queue, under a lock on m_Events.
    /// </summary>
    internal class Simulation {
        #region Members and Properties
        internal TextWriter Out;
        /// <summary>
        /// Events are ordered by time, and events with the same time run first-in first-out from
        /// that time's queue.
        /// </summary>
        internal SortedDictionary<DateTime,Queue<ISimulationEvent>> m_Events = new SortedDictionary<DateTime,Queue<ISimulationEvent>>();
        internal List<ISimulationObject> m_SimObjects;
        ITimeProvider m_TimeProvider;
        string m_Name;
        SimulationMonitor m_SimMonitor;
        SimulationManager m_Manager;
        CancellationToken m_CancelToken;
        internal SimulationTraceLevelOption TraceLevel { get; set; }
        #endregion
        internal Simulation(SimulationManager manager,string name,List<ISimulationObject> hosts,ITimeProvider provider,
            SimulationMonitor simMonitor,CancellationToken cancelToken) {
            m_Name = name;
            m_SimObjects = hosts;
            m_TimeProvider = provider;
            m_SimMonitor = simMonitor;
            m_Manager = manager;
            m_CancelToken = cancelToken;
        }
        internal bool AddEvent(ISimulationEvent ev) {
            // An EventTime of DateTime.MinValue means no event: it is dropped and false is
            // returned, so callers do not count it as queued.
            if(ev.EventTime != DateTime.MinValue) {
                lock(m_Events) {
                    if(!m_Events.TryGetValue(ev.EventTime,out var queue)) {
                        queue = new Queue<ISimulationEvent>();
                        m_Events.Add(ev.EventTime,queue);
                    }
                    queue.Enqueue(ev);
                }
                return true;
            }
            return false;
        }
        void ShowQueue() {
            Console.WriteLine("--------");
            foreach(var item in this.m_Events) {
                Console.WriteLine("{0}: {1}",item.Key,item.Value.Select(v => v.GetType().Name).CslString());
            }
        }
        ISimulationEvent PopEvent() {
            lock(m_Events) {
                // First throws on an empty dictionary, so callers check m_Events.Any() first.
                // Removing a block once its queue empties keeps every remaining block non-empty.
                var nextEventBlock = m_Events.First();
                var nextEvent = nextEventBlock.Value.Dequeue();
                if(nextEventBlock.Value.Count == 0) {
                    m_Events.Remove(nextEventBlock.Key);
                }
                return nextEvent;
            }
        }
        /// <summary>
        /// Simulation 
        /// </summary>
        public void Run() {
            foreach(var simObject in m_SimObjects) {
                var simEvents = simObject.InitialEvents();
                foreach(var simEvent in simEvents) {
                    AddEvent(simEvent);
                }
                m_SimMonitor.ProcessedEvent(null,0,simEvents.Count());
            }
            // Latest scheduled event at start-up, used only in the verbose start message.
            var lastEvent = m_Events.Any() ? m_Events.Last().Value.First() : null;
            if(this.TraceLevel == SimulationTraceLevelOption.Verbose) {
                Out.WriteLine("Starting simulator {0} for {1} objects at {2} till {3}",
                    m_Name,m_SimObjects.Count,m_TimeProvider.UtcNow,lastEvent?.EventTime);
            }
            int numIterations = 0;
            while(true) {
                ISimulationEvent? thisEvent = null;
                // Discards popped events whose object is no longer Running, stopping when a
                // Running one is found or the queue runs dry.
                while((thisEvent == null || thisEvent.SimObject.Status != SimulationObjectStatus.Running) && m_Events.Any()) {
                    thisEvent = PopEvent();
                }
                if(thisEvent == null) {
                    break;
                }
                // Reached when the queue emptied while every popped event belonged to a
                // non-running object.
                if(thisEvent.SimObject.Status != SimulationObjectStatus.Running) {
                    break;
                }
                // The clock is only waited on for future events; an event already due runs
                // immediately.
                TimeSpan totalDelay = thisEvent.EventTime - m_TimeProvider.UtcNow;
                if(totalDelay.Ticks > 0) {
                    try {
                        // Wait throws when the token is cancelled. The exception is swallowed and
                        // the check below ends the loop.
                        m_TimeProvider.TaskDelayUntil(thisEvent.EventTime,m_CancelToken).Wait();
                    } catch { }
                }
                if(m_CancelToken.IsCancellationRequested) {
                    break;
                }
                // Lateness against the scheduled time: e.g. an event due at 10:00:00 and handled
                // at 10:00:03.5 gives 3500 ms, shown as 3 sec by the integer division below.
                long delayMS = (long)(m_TimeProvider.UtcNow - thisEvent.EventTime).TotalMilliseconds;
                if(TraceLevel == SimulationTraceLevelOption.Verbose) {
                    Out.WriteLine("{4} {0:T} (delay {1:N0}sec) {2} {3}",thisEvent.EventTime,delayMS / 1000,thisEvent.SimObject.Name,thisEvent.GetType().Name,m_Name);
                }
                int numAdd = 0;
                IEnumerable<ISimulationEvent>? newEvents = null;
                try {
                    // ToList runs any lazily produced events inside the try, so their exceptions
                    // also reach the handler. A null result means no new events.
                    newEvents = thisEvent.Simulate()?.ToList();
                    numIterations++;
                } catch(Exception ex) {
                    // After an AbortSimulationObject result, the loop above skips that object's
                    // remaining events. After AbortSimulation, every event is skipped or the
                    // cancellation check stops the loop.
                    m_Manager.HandleException(thisEvent,ex);
                    Out.WriteLine("{0} got exception on {1} at {2} {3}",m_Name,thisEvent.EventTime,thisEvent.SimObject.Name,thisEvent.SimObject.Status);
                }
                if(newEvents != null) {
                    foreach(ISimulationEvent ev in newEvents) {
                        if(AddEvent(ev)) {
                            numAdd++;
                        }
                    }
                }
                // Reported even when Simulate threw. numAdd is then 0, so the queued count drops
                // by one.
                m_SimMonitor.ProcessedEvent(thisEvent,delayMS,numAdd);
            }
            if(TraceLevel == SimulationTraceLevelOption.Verbose) {
                Out.WriteLine("HostSimulation {0} complete at {1}",m_Name,m_TimeProvider.NowLocal);
            }
        }
    }
    #endregion
}
