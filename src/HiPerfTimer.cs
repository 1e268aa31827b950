/*
 * Measures elapsed time with the Windows performance counter and reports when a given number of
 * milliseconds has passed, restarting itself each time it does.
 */
namespace Dalreto
{
	using System.ComponentModel;
	using System.Threading;
	using System.Runtime.InteropServices;

	class HiPerfTimer
	{
		[DllImport("Kernel32.dll")]
		private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

		[DllImport("Kernel32.dll")]
		private static extern bool QueryPerformanceFrequency(out long lpFrequency);

		private long startTime, stopTime;
		private long freq;
		private double interval;
		public int NumElapsed;

		// Constructor
		public HiPerfTimer(double interval)
		{
			this.interval = interval;
			startTime = stopTime = 0;

			// Throws if the counter frequency is unavailable, since Duration divides by it.
			if (QueryPerformanceFrequency(out freq) == false)
			{
				// high-performance counter not supported
				throw new Win32Exception();
			}
		}

		// Start the timer
		public void Start()
		{
			//Lets do the waiting threads do their work
			Thread.Sleep(0);

			QueryPerformanceCounter(out startTime);
		}

		public bool HasElapsed()
		{
			QueryPerformanceCounter(out stopTime);

			double time = Duration*1000;

			// Interval is in milliseconds; with 16 and 50 ms elapsed, NumElapsed is 3 and the
			// timer restarts, dropping the 2 ms remainder.
			if (time > interval)
			{
				NumElapsed = (int)(time/interval);
				Start();
				return true;
			}
			else
				return false;
		}

		public double Duration
		{
			get
			{
				// Uses stopTime, which HasElapsed updates, so this is the span in seconds up to
				// the last check.
				return (double)(stopTime - startTime) / freq;
			}
		}
	}
}
