/*
 * Checks how the shared DATA record is set up, saved and reloaded through Scene.StartData, which
 * each test calls to get a record in the per-test data folder that GameTest sets up. Prefs written
 * between two StartData calls are read back by the second call. Engine.Quit writes the save file
 * that the next StartData reads.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

public class DataTests : GameTest {
	[Serializable]
	public class OtherRecord { public int credits = 99; }

	[Fact]
	public void FirstLaunchStoresDefaultsAndLaterLaunchesReadPrefs() {
		// A first launch in the fresh folder stores the defaults and sets firstRun, so the second
		// StartData below reads the prefs instead.
		DATA data = Scene.StartData("roads1", "car1", 2);
		Assert.Equal(0.8f, data.optMusic);
		Assert.Equal(0, data.optSteerMode);
		Assert.Equal(1, PlayerPrefs.GetInt("firstRun"));

		PlayerPrefs.SetInt("optSteerMode", 1);
		PlayerPrefs.SetFloat("optMusic", 0.3f);
		data = Scene.StartData("roads1", "car1", 2);
		Assert.Equal(1, data.optSteerMode);
		Assert.Equal(0.3f, data.optMusic);
	}

	[Fact]
	public void QuitSavesAndStartLoadsPaddingShortArrays() {
		DATA data = Scene.StartData("roads1", "car1", 2);
		data.money = 450;
		data.carOwnage = new[] { 1, 1 };
		data.carUpgradePower = new[] { 0, 2 };
		data.carUpgradeSpeed = new[] { 0, 3 };
		data.carUpgradeBrakes = new[] { 0, 4 };
		data.trackOwnage = new[] { 1 };
		Engine.Quit();

		data = Scene.StartData("roads1", "car1", 2);
		Assert.Equal(450, data.money);
		// Arrays shorter than the saved layout come back padded with zeros: the car arrays to ten
		// entries, trackOwnage to three.
		Assert.Equal(new[] { 1, 1, 0, 0, 0, 0, 0, 0, 0, 0 }, data.carOwnage);
		Assert.Equal(3, data.carUpgradeSpeed[1]);
		Assert.Equal(10, data.carUpgradeBrakes.Length);
		Assert.Equal(new[] { 1, 0, 0 }, data.trackOwnage);
	}

	[Fact]
	public void SaveHoldingAnotherTypeIsRefused() {
		// A file with the right name that holds an OtherRecord is rejected with a logged message,
		// and the record keeps its defaults, with only the first car owned.
		using (FileStream file = File.Create(Path.Combine(dir, "plrData.dat")))
			new BinaryFormatter().Serialize(file, new OtherRecord());
		DATA data = Scene.StartData("roads1", "car1", 2);
		Assert.Contains("Failed to deserialize", output.ToString());
		Assert.Equal(0, data.money);
		Assert.Equal(1, data.carOwnage[0]);
	}

	[Fact]
	public void FlowAndDensityGiveLanesAndTrafficLimits() {
		DATA data = Scene.StartData("roads1", "car1", 2);
		// Each row is flow, density, then the expected lanes, MTF and MTB; for example, flow 2
		// with density 3 expects 2 lanes, MTF 8 and MTB 7.
		int[][] expected = { new[] { 1, 1, 4, 5, 0 }, new[] { 1, 3, 4, 15, 0 }, new[] { 2, 2, 2, 6, 4 }, new[] { 2, 3, 2, 8, 7 }, new[] { 2, 1, 2, 3, 2 }, new[] { 2, 9, 2, 3, 2 } };
		foreach (int[] e in expected) {
			data.lvlFlow = e[0];
			data.lvlTrafficDensity = e[1];
			data.setupFlowParams();
			Assert.Equal(e[2..], new[] { data.lvlLanes, data.MTF, data.MTB });
		}
	}

	[Fact]
	public void SpaceWritesNumberedScreenshots() {
		Scene.StartData("roads1", "car1", 2);
		Input.keysDown.Add("space");
		Engine.Step();
		Assert.True(File.Exists(Path.Combine(dir, "Screenshot0.png")));
		// Each space press writes the next numbered file, so the second press must add Screenshot1
		// rather than overwrite Screenshot0.
		Assert.False(File.Exists(Path.Combine(dir, "Screenshot1.png")));
		Input.keysDown.Add("space");
		Engine.Step();
		Assert.True(File.Exists(Path.Combine(dir, "Screenshot1.png")));
	}
}
