/*
 * Drives whole races through Scene.Race and Scene.Run and checks what the player sees and
 * controls: touch, tilt and keyboard input, scoring and the finish screen, pausing, camera views,
 * reset and retry, leaving for the menu, and scenery. The properties at the top look up the
 * player, its body, its controller and the gameplay singleton on every read, so each test sees the
 * objects the world holds at that moment. Most tests start with Race, which runs just past the
 * start screen before giving any input. The second class tests showroom and probe components in an
 * empty world.
 */
using System.Text.RegularExpressions;
using EVP;
using UnityEngine;
using Xunit;

public class RaceTests : GameTest {
	Scene scene;
	Transform player => worldControl.wc.playerTransform;
	Rigidbody body => player.GetComponent<Rigidbody>();
	VehicleController car => player.GetComponent<VehicleController>();
	gameplayControl game => gameplayControl.gpc;

	// a race with no traffic, the start screen gone
	void Race(int mode = 2) {
		scene = Scene.Race("roads1", "car1", mode, 1, 0);
		// 1.1 seconds is past the start screen, which the endless race test finds still shown at
		// the start and gone after 1.1 s.
		Scene.Run(1.1f);
	}

	[Fact]
	public void TouchButtonsDriveBrakeReverseAndPushSideways() {
		Race();
		touchControl touch = scene.touch;
		// Passing null as the release leaves the gas held, so half a second brings throttleInput
		// to about 0.5.
		Scene.Hold(0.5f, touch.pressGas, null);
		Assert.Equal(0.5f, car.throttleInput, 0.05f);
		Scene.Hold(1, touch.pressGas, touch.releaseGas);
		Assert.True(car.speed > 5);
		Scene.Hold(0.5f, touch.pressRight, touch.releaseRight);
		Assert.True(Vector3.Dot(body.velocity, player.TransformDirection(Vector3.right)) > 0);
		// Braking while moving forward must zero the throttle, and three more seconds of brake
		// stop the car and then reverse it, so speed goes negative.
		Scene.Hold(0.3f, touch.pressBrake, null);
		Assert.True(car.brakeInput > 0 && car.throttleInput == 0);
		Scene.Hold(3, touch.pressBrake, touch.releaseBrake);
		Assert.True(car.speed < 0);
		Assert.Equal(30, car.maxSteerAngle);
	}

	[Fact]
	public void SidewaysPushIsTheSameAtAnyFrameRate() {
		float[] side = new float[2];
		for (int i = 0; i < 2; i++) {
			Race();
			scene.touch.inputGas = 1;
			Scene.Run(1);
			scene.touch.inputSteer = 1;
			// The second run takes twice as many steps, each half as long, so both runs cover the
			// same time, and the sideways speeds must match within 0.001.
			for (int f = 0; f < 10 * (i + 1); f++) Engine.Step(Scene.FrameTime / (i + 1));
			side[i] = Vector3.Dot(body.velocity, player.TransformDirection(Vector3.right));
		}
		Assert.True(side[0] > 0);
		Assert.Equal(side[0], side[1], 0.001f);
	}

	[Fact]
	public void TiltSteersInSteerModeOne() {
		// StartData runs first so that the first-launch defaults are already stored and do not
		// replace the steer mode pref written next.
		Scene.StartData("roads1", "car1", 2);
		PlayerPrefs.SetInt("optSteerMode", 1);
		Race();
		Assert.False(scene.touch.buttonLeft.activeSelf || scene.touch.buttonRight.activeSelf);
		// A tilt of -0.3 gives a negative steer from a power curve, while the small 0.04 tilt
		// below gives exactly zero.
		Input.acceleration = new Vector3(-0.3f, 0, 0);
		Engine.Step();
		Assert.Equal(-0.00642159f * Mathf.Pow(3753.5432f, 0.3f), car.steerInput, 0.0001f);
		Input.acceleration = new Vector3(0.04f, 0, 0);
		Engine.Step();
		Assert.Equal(0, car.steerInput);
	}

	[Fact]
	public void KeyboardDrivesInTheEditor() {
		// In the editor the standard keyboard input component is enabled and reads the Vertical
		// axis.
		Application.isEditor = true;
		Race();
		Assert.True(player.GetComponent<VehicleStandardInput>().enabled);
		Input.axes["Vertical"] = 1;
		Scene.Run(1);
		Assert.Equal(1, car.throttleInput);
		Assert.True(car.speed > 3);
	}

	[Fact]
	public void EndlessRaceEndsPastFiveMilesAndSavesCredits() {
		// A two-way road with traffic, so the finish screen must show the two-way bonus.
		scene = Scene.Race("roads1", "car1", 2, 2, 3);
		Assert.True(game.startScreen.activeSelf);
		Scene.Run(1.1f);
		Assert.False(game.startScreen.activeSelf);
		// Gas is pressed every frame until FINISH, and the 20000-step cap stops a race that never
		// ends from running forever.
		for (int i = 0; i < 20000 && !game.FINISH; i++) {
			scene.touch.pressGas();
			Engine.Step();
		}
		Assert.True(game.finishScreen.activeSelf);
		Assert.Equal("101 MPH", game.txt_speed.text);
		Assert.Equal("DIST: 5.0 MI", game.txt_distance.text);
		Assert.Contains("Two way bonus: X1.2", game.txt_earned.text);
		int credits = int.Parse(Regex.Match(game.txt_earned.text, @"Credits earned: (\d+)").Groups[1].Value);
		float average = int.Parse(Regex.Match(game.txt_speedAVG.text, @"\d+").Value) / 2.23694f;
		// Credits follow the average speed in metres per second, the shown MPH divided by 2.23694,
		// times 5000, 5 and 1.2, over 1000, within 30: an 80 MPH average is about 35.8 m/s, giving
		// about 1073.
		Assert.Equal(average * 5000 * 5 * 1.2f / 1000, credits, 30f);
		Assert.Equal(credits, DATA.gameData.money);
		// The interstitial line is logged exactly when menuAS is 2, whichever value the data
		// holds.
		Assert.Equal(DATA.gameData.menuAS == 2, output.ToString().Contains("Ad: Chartboost interstitial at GameOver"));
		Assert.Equal(credits, Scene.StartData("roads1", "car1", 2).money);
	}

	[Fact]
	public void ScoreModePaysForSpeedAboveTwenty() {
		// Mode 1 at a steady 30 along z does not end by itself, so finish is called directly, and
		// ten seconds pay 15 credits.
		scene = Scene.Race("roads1", "car1", 1, 1, 3);
		body.velocity = new Vector3(0, 0, 30);
		Scene.Run(10);
		Assert.False(game.FINISH);
		game.finish();
		Assert.True(game.finishScreen.activeSelf);
		Assert.EndsWith("Credits earned: 15", game.txt_earned.text);
		Assert.Equal(15, DATA.gameData.money);
	}

	[Fact]
	public void PauseFreezesTheRaceAndEscapeResumes() {
		Race();
		body.velocity = new Vector3(0, 0, 20);
		// While paused the car holds its position and audio is paused; escape resumes, and at 20
		// per second half a second must move the car more than 5 units.
		game.setPause();
		float z = player.position.z;
		Scene.Run(1);
		Assert.True(game.PAUSE && game.pauseScreen.activeSelf && AudioListener.pause);
		Assert.Equal(z, player.position.z, 0.01f);
		Input.keysDown.Add("escape");
		Engine.Step();
		Assert.False(game.PAUSE || game.pauseScreen.activeSelf || AudioListener.pause);
		Scene.Run(0.5f);
		Assert.True(player.position.z > z + 5);
	}

	[Fact]
	public void CameraFollowsAndCyclesViews() {
		Race();
		Scene.Run(1);
		// The default view sits 6 behind and 2 above; switchCam goes to 8 and 4, then to the nose
		// mount with the camera parented and follow off, then back to 6 and 2.
		Assert.Equal(player.position.z - 6, scene.cam.position.z, 0.01f);
		Assert.Equal(2, scene.cam.position.y, 0.1f);
		camFollow follow = scene.cam.GetComponent<camFollow>();
		game.switchCam();
		Assert.Equal((8f, 4f), (follow.distance, follow.height));
		game.switchCam();
		Transform nose = player.GetComponent<playerCar>().camPosNose;
		Assert.Same(nose, scene.cam.parent);
		Assert.False(follow.enabled);
		body.velocity = new Vector3(0, 0, 10);
		Scene.Run(0.5f);
		Assert.Equal(nose.position, scene.cam.position);
		game.switchCam();
		Assert.Null(scene.cam.parent);
		Assert.True(follow.enabled);
		Assert.Equal((6f, 2f), (follow.distance, follow.height));
	}

	[Fact]
	public void ResetPutsTheCarBackAndRetryRestartsTheRace() {
		Race();
		body.velocity = new Vector3(3, 0, 20);
		Scene.Run(2);
		// resetPlayer places the car at playerResetPos with zero velocity, and 0.6 s later its
		// body is no longer kinematic.
		game.resetPlayer();
		Assert.Equal(worldControl.wc.playerResetPos.position, player.position);
		Assert.Equal(worldControl.wc.playerResetPos.rotation, player.rotation);
		Assert.Equal(Vector3.zero, body.velocity);
		Scene.Run(0.6f);
		Assert.False(body.isKinematic);

		body.velocity = new Vector3(0, 0, 20);
		Scene.Run(3);
		road old = worldControl.wc.road2;
		// The start screen returns one step after retryLevel; the old road is destroyed, three
		// roads remain, and the player stands at the new middle start.
		game.retryLevel();
		Engine.Step();
		Assert.True(game.startScreen.activeSelf);
		Scene.Run(1.1f);
		Assert.True(old == null);
		Assert.Equal(3, GameObject.FindGameObjectsWithTag("Road").Length);
		Assert.Equal(worldControl.wc.road2.plrStartPos.position, player.position);
		Scene.Run(1);
		Assert.False(game.startScreen.activeSelf);
		Assert.Equal("DIST: 0.0 MI", game.txt_distance.text);
	}

	[Fact]
	public void MenuLoadsLevelOneKeepingOnlyData() {
		Race();
		// One step after loadMainMenu, level 1 is loaded and every race object is gone, while
		// DATA.gameData survives.
		game.loadMainMenu();
		Engine.Step();
		Assert.Equal(1, Application.loadedLevel);
		Assert.True(worldControl.wc == null && game == null && scene.cam == null);
		Assert.Empty(GameObject.FindGameObjectsWithTag("Road"));
		Assert.True(DATA.gameData != null);
	}

	[Fact]
	public void BillboardsTakeTheSkylightColour() {
		Race();
		Color sky = GameObject.FindGameObjectWithTag("Skylight").GetComponent<Light>().color;
		// Every billboard on the middle road takes the colour of the Skylight light.
		foreach (bbColorchange board in worldControl.wc.road2.GetComponentsInChildren<bbColorchange>())
			Assert.Equal(sky, board.GetComponent<Renderer>().material.color);
	}

	[Fact]
	public void SnowFollowsOnlyOnRoads2() {
		// On roads2 the snow sits 20 above the player's x and z; a later race on roads1 has no
		// snow.
		scene = Scene.Race("roads2", "car1", 2, 1, 0);
		body.velocity = new Vector3(0, 0, 20);
		Scene.Run(1);
		Assert.Equal(new Vector3(player.position.x, 20, player.position.z), scene.snow.transform.position);
		Race();
		Assert.True(scene.snow == null);
	}
}

public class ShowroomAndProbeTests : GameTest {
	[Fact]
	public void ShowroomCarAndPedestalSpin() {
		// Engine.Reset leaves an empty world with no race, so these components run alone.
		Engine.Reset();
		GameObject car = new GameObject("car");
		car.AddComponent<Rigidbody>();
		VehicleController controller = car.AddComponent<VehicleController>();
		car.AddComponent<rotateCar>();
		GameObject pedestal = new GameObject("pedestal");
		pedestal.AddComponent<rotatePedestal>();
		// One second brings both spinners to 45 degrees, and the showroom car keeps its handbrake
		// fully on.
		Scene.Run(1);
		Assert.Equal(45, car.transform.eulerAngles.y, 0.5f);
		Assert.Equal(45, pedestal.transform.eulerAngles.y, 0.5f);
		Assert.Equal(1, controller.handbrakeInput);
	}

	[Fact]
	public void ProbesPrintAngleAndDotToTarget() {
		Engine.Reset();
		GameObject target = new GameObject("target");
		target.transform.position = new Vector3(5, 0, 5);
		GameObject probe = new GameObject("probe");
		probe.transform.Rotate(0, 90, 0);
		// After the turn the probe faces +x, and the target lies 45 degrees off that, so
		// angleCheck prints 45 and dotCheck prints its cosine, about 0.7071.
		probe.AddComponent<angleCheck>().target = target.transform;
		probe.AddComponent<dotCheck>().target = target.transform;
		Engine.Step();
		string[] printed = output.ToString().Split('\n');
		Assert.Equal(45, float.Parse(printed[0]), 0.01f);
		Assert.Equal(0.7071f, float.Parse(printed[1]), 0.001f);
	}
}
