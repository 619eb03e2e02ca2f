using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Linq;


namespace Lorsalia.Utilities.Generic
{
	/// <summary>
	/// A class to implement a "." showing progress, plus a period report to stdout.
	/// </summary>
	public class Ticker
	{
		/// <summary>
		/// Create a new ticker which reports every time count items elapses before the elapsed time.
		///  A new dot is generated every TickCount@TickBy.  A general elapsed and ETA summary is generated
		///  every ticksPerLine tick's and every totalItems.
		/// </summary>
		/// <param name="totalItems">The total number of items that will happen.</param>
		/// <param name="tickCount">The number of seconds (or items) per tick.</param>
		/// <param name="tickBy">What kind of tick to use.</param>
		public Ticker(long totalItems=long.MaxValue, double tickCount=10, TickByType tickBy=TickByType.Items)
		{
			Out=Console.Out;
			this.TickBy=tickBy;
			this.TickCount=tickCount;
			m_Completed=0;
			this.NumberItems=totalItems;
			this.ConsoleKeyReader=new ConsoleKeyReader();
			// Up to 50 dots per line, followed by the status text on the same line.
			this.TicksPerLine=50; //Line for dots is 78 '\n' = 79.  Plenty of room.
		}

		private Stopwatch m_Timer=Stopwatch.StartNew();
		private int m_Completed;
		private double m_LastEmitSeconds;
		private int m_NumberTicksThisLine;
		/// <summary>
		/// Tick again (for example every thousand files).
		/// </summary>
		/// <returns>The new total number of items.</returns>
		//Since Tick can be called from multiple threads, Interlocked is needed so that "Completed" value is always
		//incrementing.
		public int Tick() {
			// Thread-safe update of m_Completed
			int newCompleted=Interlocked.Increment(ref this.m_Completed);
			// For Items, TickCount is truncated to int and used as a divisor, so it must be at
			// least 1; a value of 2.5 acts as 2.
			if ((TickBy == TickByType.Items && (newCompleted % (int)this.TickCount == 0)) ||
				(TickBy == TickByType.Seconds && (m_Timer.Elapsed.TotalSeconds - m_LastEmitSeconds >= TickCount)))
			{
				lock (this)
				{
					Out.Write(".");
					m_NumberTicksThisLine++;

					m_LastEmitSeconds = m_Timer.Elapsed.TotalSeconds;
					Out.Flush();

					// && binds tighter than ||. The last item forces a summary only when its tick
					// also emits a dot.
					if ((m_NumberTicksThisLine % TicksPerLine) == 0 && m_NumberTicksThisLine != 0 || newCompleted == NumberItems)
					{
						// Example: 20 s after 1000 items is 0.02 s each, or 50/sec. With 3000
						// items in total, that leaves 40 s.
						double secondsPerCallback = ((double)m_Timer.Elapsed.TotalSeconds) / newCompleted;
						double estimatedSecondsRemaining = (NumberItems - newCompleted) * secondsPerCallback;
						// long.MaxValue means the total is unknown, so no estimate is printed.
						if (NumberItems != long.MaxValue)
						{
							Out.WriteLine("{0:N0} ({1:N0} seconds remaining at {2:N1}/sec)",
								newCompleted, estimatedSecondsRemaining, 1 / secondsPerCallback);
						}
						else {
							Out.WriteLine("{0:N0} at {1:N0}/sec",
								newCompleted,  1 / secondsPerCallback);
						}

						m_NumberTicksThisLine = 0;
					}
					// The pause holds the lock, so other threads block at their next dot. Keys are
					// drained before and after, so one press gives one pause.
					if (AllowPause && ConsoleKeyReader.KeyAvailable)
					{
						while (ConsoleKeyReader.KeyAvailable)
						{
							ConsoleKeyReader.ReadKey(true);
						}
						Out.Write("[Press any key to continue]");
						ConsoleKeyReader.ReadKey(true);
						while (ConsoleKeyReader.KeyAvailable)
						{
							ConsoleKeyReader.ReadKey(true);
						}
					}
				}
			}
			return newCompleted;
		}

		/// <summary>
		/// Number of items or seconds per tick expressed as a double.
		/// </summary>
		public double TickCount { get; set; }
		/// <summary>
		/// Elapsed time since the ticker was created.
		/// </summary>
		public TimeSpan Elapsed
		{
			get { return m_Timer.Elapsed; }
		}

		/// <summary>
		/// Define the granularity of a tick by seconds or items.
		/// </summary>
		public TickByType TickBy { get; set; }


		/// <summary>
		/// Destination for tick inkblots.
		/// </summary>
		public TextWriter Out { get; set; }


		/// <summary>
		/// Convenience method to run an action on every item in a collection and report progress with a ticker.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="items"></param>
		/// <param name="runner"></param>
		/// <param name="itemsPerTick"></param>
		/// <returns></returns>
		public static Ticker Run<T>(IList<T> items, Action<T> runner, int itemsPerTick) {
			return Run<T>(items, runner, itemsPerTick, Console.Out);
		}

		/// <summary>
		/// Convenience method to run an action on every item in a collection and report progress with a ticker.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="items"></param>
		/// <param name="runner"></param>
		/// <param name="itemsPerTick"></param>
		/// <param name="dest"></param>
		/// <returns></returns>
		public static Ticker Run<T>(IList<T> items, Action<T> runner, int itemsPerTick, TextWriter dest)
		{
			// The initializer replaces the constructor's tickCount of 10. itemsPerTick must be at
			// least 1.
			Ticker ticker = new Ticker(items.Count, 10, TickByType.Items) { TickCount = itemsPerTick, Out = dest };
			foreach (T item in items) {
				runner(item);
				// Items run one after another. An exception from runner ends the loop before that
				// item is ticked.
				ticker.Tick();
			}
			return ticker;
		}

		/// <summary>
		/// The number of items you expect to tick.
		/// </summary>
		public long NumberItems {get; set;}


		/// <summary>
		/// Number of items completed so far.
		/// </summary>
		public int Completed
		{
			get
			{
				return m_Completed;
			}
		}


		/// <summary>
		/// Pause if a key is pressed while waiting for the next tick, pause and wait for a keypress, otherwise.
		/// </summary>
		public bool AllowPause {  get; set; }


		/// <summary>
		/// Number of tick's per a line of dots.
		/// </summary>
		public int TicksPerLine {  get; set; }


		/// <summary>
		/// Interface to use to read the keyboard.
		/// </summary>
		public IConsoleKeyPress ConsoleKeyReader {  get; set; }
	}
}
