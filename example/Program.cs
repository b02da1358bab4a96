// The start: plays a race of the game from typed commands. Arguments: track car mode flow density.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

// With no arguments the race is track roads1, car car1, mode 2, flow 1 and density 3.
string[] a = args.Length == 0 ? new[] { "roads1", "car1", "2", "1", "3" } : args;
// Exactly five words are accepted: a known track, the one car, and three integers for mode, flow
// and density. Anything else prints the usage and exits with code 1.
if (a.Length != 5 || !Scene.Tracks.Contains(a[0]) || a[1] != Scene.Car || !a.Skip(2).All(n => int.TryParse(n, out _))) {
	Console.WriteLine("usage: example TRACK CAR MODE FLOW DENSITY, e.g. roads1 car1 2 1 3 (tracks: "
		+ string.Join(", ", Scene.Tracks) + "; car: " + Scene.Car + ")");
	return 1;
}
Scene scene = Scene.Race(a[0], a[1], int.Parse(a[2]), int.Parse(a[3]), int.Parse(a[4]));
touchControl touch = scene.touch;
Console.WriteLine(scene.Status());
string line;
while ((line = Console.ReadLine()) != null) {
	string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
	if (w.Length == 0) continue;
	gameplayControl g = gameplayControl.gpc;
	// Numbers are read in the invariant culture, so "0.5" parses in any locale. A missing word
	// throws IndexOutOfRangeException and a bad number throws FormatException; both end in the
	// word list below.
	float N(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
	try {
		switch (w[0]) {
			// Seconds become frames of 0.02 s, so "gas 1" presses the gas for 50 frames and then
			// releases it.
			case "gas": Scene.Hold(N(1), touch.pressGas, touch.releaseGas); break;
			case "brake": Scene.Hold(N(1), touch.pressBrake, touch.releaseBrake); break;
			case "left": Scene.Hold(N(1), touch.pressLeft, touch.releaseLeft); break;
			case "right": Scene.Hold(N(1), touch.pressRight, touch.releaseRight); break;
			case "wait": Scene.Run(N(1)); break;
			case "tilt":
				// The tilt lasts only the given seconds and is set back to zero, so it does not
				// carry into later commands.
				Input.acceleration = new Vector3(N(1), 0, 0);
				Scene.Run(N(2));
				Input.acceleration = Vector3.zero;
				break;
			// The key counts for one frame only, because each Step empties keysDown at its end.
			case "key": Input.keysDown.Add(w[1]); Engine.Step(Scene.FrameTime); break;
			// Each of these calls the game's handler and then runs one frame, so its effect shows
			// in the status line.
			case "pause": g.setPause(); Engine.Step(Scene.FrameTime); break;
			case "cam": g.switchCam(); Engine.Step(Scene.FrameTime); break;
			case "reset": g.resetPlayer(); Engine.Step(Scene.FrameTime); break;
			case "retry": g.retryLevel(); Engine.Step(Scene.FrameTime); break;
			case "finish": g.finish(); Engine.Step(Scene.FrameTime); break;
			case "menu": g.loadMainMenu(); Engine.Step(Scene.FrameTime); break;
			// An unknown word is handled like a bad number. Exceptions of any other type are not
			// caught here.
			default: throw new FormatException();
		}
	} catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) {
		Console.WriteLine("words: gas S, brake S, left S, right S, wait S, tilt X S, key NAME, pause, cam, reset, retry, finish, menu");
		continue;
	}
	// "menu" leaves the race, so the loop stops after reporting which level was loaded.
	if (w[0] == "menu") {
		Console.WriteLine("main menu: level " + Application.loadedLevel + " loaded");
		break;
	}
	Console.WriteLine(scene.Status());
}
// Sends OnApplicationQuit to the behaviours before the exit code 0.
Engine.Quit();
return 0;
