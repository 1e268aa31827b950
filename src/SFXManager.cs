/*
 * Loads every .wav file in the sfx folder next to the executable and plays or stops them by name.
 * Hover and move sounds are paused and resumed so they continue where they left off, while the
 * other listed sounds restart from the beginning each time.
 */
namespace Dalreto
{
	using System;
	using System.IO;
	using System.Windows.Forms;
	using System.Collections;
	using Microsoft.DirectX.AudioVideoPlayback;

	public class SFXManager
	{
		public Hashtable sfx;

		public SFXManager()
		{

			sfx = new Hashtable();
			string[] files = Directory.GetFiles(Path.Combine(Application.StartupPath, "sfx"), "*.wav");

			foreach (string f in files)
			{
				FileInfo fi = new FileInfo(f);
				Audio a = new Audio(f);
				// The key is the file name without its extension, so synjump.wav becomes synjump;
				// two files giving the same key make Add throw.
				sfx.Add(fi.Name.Replace(fi.Extension, ""),a);
			}
		}

		public void PlaySFX(string name)
		{
			Audio a = (Audio)sfx[name];
         
			// We need to check if it will be started just unpause them, otherwise call play
			switch(name.ToLower())
			{
				case "synhover":
				case "synmove":

					// If it has finished, rewind it before playing
					if (a.CurrentPosition == a.Duration)
						a.Stop();

					break;

				case "synjump":
				case "synland":
				case "synstop":
				case "synturn":

				case "introvoice":

					// Stopping first rewinds a sound still playing, so Play starts it over.
					if (a.Playing)
						a.Stop();

					break;
			}			

			a.Play();
		}

		public void StopSFX(string name)
		{
			Audio a = (Audio)sfx[name];

			switch(name.ToLower())
			{
				case "synhover":
				case "synmove":

					// Paused rather than stopped, so the next PlaySFX resumes from here.
					if (a.Playing)
						a.Pause();

					break;

				case "synjump":
				case "synland":
				case "synstop":
				case "synturn":

				case "introvoice":

					if (a.Playing)
						a.Stop();
					break;
			}

		}

		public void StopSFX()
		{
			foreach(DictionaryEntry e in sfx)
			{
				Audio a = (Audio)e.Value;
				a.Stop();
			}
		}

	}
}
