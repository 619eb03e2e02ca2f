using System;


namespace Lorsalia.Utilities.Generic
{
	/// <summary>
	/// Interface to wrap calls to get time public so that it can be mocked out by a test class.
	/// </summary>
	public class ActualTimeProvider : ITimeProvider
	{
		/// <summary>
		/// Current local time.
		/// </summary>
		public DateTime NowLocal
		{
			// Local time is delegated to TimeUtilities.NowLocal, while UtcNow below reads the
			// system clock directly.
			get { return TimeUtilities.NowLocal; }
		}

		/// <summary>
		/// Current UTC time.
		/// </summary>
		public DateTime UtcNow
		{
			get { return DateTime.UtcNow; }
		}

		/// <summary>
		/// Scale the input milliseconds by something, or don't.
		/// </summary>
		/// <param name="milliseconds"></param>
		/// <returns></returns>
		public int ScaledMs(int milliseconds) {
			// The real provider applies no scaling, so 500 comes back as 500.
			return milliseconds;
		}
	}
}
