using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test gets its own data folder, a fixed random seed and a clean device.</summary>
public abstract class GameTest : IDisposable {
	protected readonly string dir = Directory.CreateTempSubdirectory("game").FullName;
	protected readonly StringWriter output = new StringWriter();
	readonly TextWriter console = Console.Out;

	protected GameTest() {
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", dir);
		UnityEngine.Random.InitState(7);
		Application.isEditor = false;
		Input.acceleration = Vector3.zero;
		Input.axes.Clear();
		Console.SetOut(output);
	}

	public void Dispose() {
		Console.SetOut(console);
		Directory.Delete(dir, true);
	}
}
