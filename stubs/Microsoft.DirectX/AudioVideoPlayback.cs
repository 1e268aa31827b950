// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX.AudioVideoPlayback): there is
// no sound device, so Audio plays nothing, but it keeps its state and position and
// writes to standard error what would be heard.
namespace Microsoft.DirectX.AudioVideoPlayback
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Text;

	public class Audio
	{
		private readonly string fileName;
		private readonly double duration;
		private readonly Stopwatch clock = new Stopwatch();
		private bool playing;

		// Nothing raises it: the clock stops at the end instead.
		public event EventHandler Ending;

		// A .wav file's length comes from its header; other formats have none.
		public Audio(string fileName)
		{
			if (!File.Exists(fileName))
				throw new FileNotFoundException("No such sound file.", fileName);

			this.fileName = fileName;

			if (Path.GetExtension(fileName).ToLowerInvariant() == ".wav")
				duration = WaveDuration(fileName);
		}

		public double Duration
		{
			get { return duration; }
		}

		// Seconds played, stopping at Duration.
		public double CurrentPosition
		{
			get { return Math.Min(clock.Elapsed.TotalSeconds, duration); }
		}

		public bool Playing
		{
			get { return playing; }
		}

		public void Play()
		{
			if (playing)
				return;

			playing = true;
			clock.Start();
			Report("playing");
		}

		public void Pause()
		{
			if (playing)
				Report("paused");

			playing = false;
			clock.Stop();
		}

		public void Stop()
		{
			if (playing)
				Report("stopped");

			playing = false;
			clock.Reset();
		}

		private void Report(string what)
		{
			Console.Error.WriteLine("sound " + what + ": " + Path.GetFileName(fileName));
		}

		// Bytes of the data chunk over the format chunk's bytes per second.
		private static double WaveDuration(string fileName)
		{
			using (BinaryReader reader = new BinaryReader(File.OpenRead(fileName)))
			{
				int bytesPerSecond = 0;
				reader.ReadBytes(12);

				while (reader.BaseStream.Length - reader.BaseStream.Position >= 8)
				{
					string chunk = Encoding.ASCII.GetString(reader.ReadBytes(4));
					int size = reader.ReadInt32();

					if (chunk == "data")
						return (double)size / bytesPerSecond;

					byte[] body = reader.ReadBytes(size + size % 2);

					if (chunk == "fmt ")
						bytesPerSecond = BitConverter.ToInt32(body, 8);
				}
			}

			return 0;
		}
	}
}
