/*
 * Holds a run's elapsed time and collected exceptions, deriving the total milliseconds and the
 * error count from them.
 */
using System;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.Utilities.Generic
{
	public class RunSimultaneouslyResult
	{
		public TimeSpan Elapsed { get; internal set; }

		public double TotalMilliseconds
		{
			get
			{
				return Elapsed.TotalMilliseconds;
			}
		}

		public int NumberErrors
		{
			get { return Exceptions.Length; }
		}

		public Exception[] Exceptions { get; internal set; }
	}
}
