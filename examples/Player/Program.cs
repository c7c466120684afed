// Does the engine player's part: sets the save folder, loads BootScene and runs frames on commands read from standard input.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
	/// <summary>
	/// Frames land on whole multiples of this step of the stopwatch, not a fixed time after the
	/// last frame.
	/// </summary>
	const double Tick = 1.0 / 60;
	static readonly Stopwatch clock = Stopwatch.StartNew ();
	static double lastFrame;

	// Sleeps to the next 1/60 s tick; deltaTime is the real time since the previous frame.
	static void Frame ()
	{
		double now = clock.Elapsed.TotalSeconds;
		// Sleeps until the next multiple of Tick: at now = 0.02 s, floor(1.2) + 1 = 2 gives a
		// target of 0.0333 s and a 0.0133 s sleep; exactly on a tick it waits a full tick.
		Thread.Sleep (TimeSpan.FromSeconds ((Math.Floor (now / Tick) + 1) * Tick - now));
		now = clock.Elapsed.TotalSeconds;
		// The delta is read after the sleep, so oversleep is counted; lastFrame starts at 0, so
		// the first delta is the time since the stopwatch started.
		EnginePlayer.Frame ((float)(now - lastFrame));
		lastFrame = now;
	}

	static void Main (string[] args)
	{
		Application.persistentDataPath = args.Length > 0 ? args [0] : "./save";
		SceneManager.LoadScene ("BootScene");
		Frame ();
		string line;
		while ((line = Console.ReadLine ()) != null) {
			var words = line.Split ((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			int nth = 1;
			double seconds;
			if (words [0] == "tap" && (words.Length == 2 || words.Length == 3 && int.TryParse (words [2], out nth))) {
				if (!EnginePlayer.Tap (words [1], nth))
					Console.WriteLine ("nothing to tap: " + line.Trim ());
			} else if (words [0] == "wait" && words.Length == 2 && double.TryParse (words [1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) {
				double end = clock.Elapsed.TotalSeconds + seconds;
				// Stops within half a tick of the end, so a float shortfall costs no extra frame;
				// wait 0.1 runs about 6 frames here, plus the frame after the command.
				while (clock.Elapsed.TotalSeconds + Tick / 2 < end)
					Frame ();
			} else if (line.Trim () == "screen") {
				Console.WriteLine (EnginePlayer.DescribeScreen ());
			} else if (line.Trim () == "pause" || line.Trim () == "resume") {
				EnginePlayer.Pause (words [0] == "pause");
			} else if (line.Trim () == "quit") {
				break;
			} else {
				Console.WriteLine ("usage: tap NAME [N] | wait SECONDS | screen | pause | resume | quit");
			}
			Frame ();
		}
		EnginePlayer.Quit ();
	}
}
