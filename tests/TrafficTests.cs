/*
 * Checks the traffic around the player: spawning forward and rear cars within counts and
 * distances, lane keeping, following, lane changes with their lamps, crashes, engine sound, wheels
 * and distance culling. Car places a forward car by hand and raises trafficCountF and liveTrafficF
 * together, so the world's count and list still match when the car is removed. Race starts a
 * one-way road with no spawned traffic, so only hand-placed cars are on it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TrafficTests : GameTest {
	Scene scene;
	worldControl world => worldControl.wc;
	Transform player => worldControl.wc.playerTransform;

	// a race with no spawned traffic, the player standing at its start in lane 2
	void Race() => scene = Scene.Race("roads1", "car1", 2, 1, 0);

	// a forward car placed as trafficSpawner2 places one
	trafficDriver Car(float x, float z, int lane) {
		GameObject car = Object.Instantiate(scene.trafficPrefab, new Vector3(x, 0, z), Quaternion.identity);
		trafficDriver driver = car.GetComponent<trafficDriver>();
		driver.lane = lane;
		driver.direction = "F";
		// Count and list must change together; the spawner test checks that they stay equal, and a
		// removed crashed car leaves both empty.
		world.trafficCountF++;
		world.liveTrafficF.Add(car.transform);
		return driver;
	}

	[Fact]
	public void SpawnersFillTheRingWithinLimitsOneWay() {
		Scene.Race("roads1", "car1", 2, 1, 1);
		// New cars must appear 200 to 300 from the player, centred on one of the four lane x
		// positions, 5.55, 1.85, -1.85 or -5.55.
		player.position = new Vector3(1.85f, 0, 100);
		Scene.Run(0.2f);
		Assert.NotEmpty(world.liveTrafficF);
		foreach (Transform t in world.liveTrafficF) {
			float d = Vector3.Distance(t.position, player.position);
			Assert.InRange(d, 200, 300);
			Assert.Contains(new[] { 5.55f, 1.85f, -1.85f, -5.55f }, x => Mathf.Abs(x - t.position.x) < 0.01f);
		}
		for (int i = 0; i < 500; i++) {
			Engine.Step();
			// below MTF a spawner may put in two cars at once, so one over
			Assert.InRange(world.trafficCountF, 0, 5 + 1);
			Assert.Equal(world.liveTrafficF.Count, world.trafficCountF);
		}
		// A one-way road never gets rear traffic.
		Assert.Equal(0, world.trafficCountB);
	}

	[Fact]
	public void TwoWayRoadsSpawnRearTrafficOnlyAheadTurnedRound() {
		Scene.Race("roads1", "car1", 2, 2, 3);
		player.position = new Vector3(1.85f, 0, 100);
		for (int i = 0; i < 500; i++) {
			Engine.Step();
			// The caps 8 and 7 match MTF and MTB for flow 2 with density 3 in the DataTests table.
			Assert.InRange(world.trafficCountF, 0, 8);
			Assert.InRange(world.trafficCountB, 0, 7);
		}
		Assert.NotEmpty(world.liveTrafficB);
		foreach (Transform t in world.liveTrafficB) {
			trafficDriver d = t.GetComponent<trafficDriver>();
			Assert.Equal("B", d.direction);
			Assert.Equal(Scene.RearLayer, t.gameObject.layer);
			// Rear cars face back along -z, sit on the negative-x side and appear ahead of the
			// player.
			Assert.True(t.forward.z < -0.9f && t.position.x < 0 && t.position.z > player.position.z);
		}
	}

	[Fact]
	public void CarsKeepTheirLaneAndFollowASlowerCar() {
		Race();
		trafficDriver follower = Car(5.55f, 40, 1);
		// The leader starts 0.8 off the lane centre; slowed to 8, it holds the follower down to
		// holdupSpeed, and five seconds later it has steered back to 5.55.
		trafficDriver leader = Car(5.55f + 0.8f, 70, 1);
		Engine.Step();
		leader.speed = 8;
		Scene.Run(2.5f);
		Assert.Equal(1, follower.lane);
		Assert.True(follower.holdupSpeed < follower.targetSpeed);
		Assert.Equal(follower.holdupSpeed, follower.speed, 0.5f);
		Assert.True(follower.speed < leader.speed);
		Scene.Run(2.5f);
		Assert.Equal(5.55f, leader.transform.position.x, 0.1f);
	}

	[Fact]
	public void HeldUpCarBrakesSignalsAndChangesLane() {
		Race();
		// The player is moved far behind, out of the way. The follower, 12 behind a leader slowed
		// to 5, lights both brake lamps, then blinks its left indicators, moves to lane 2 and
		// stops flashing once it is past x 5.3.
		player.position = new Vector3(1.85f, 0, -100);
		trafficDriver follower = Car(5.55f, 100, 1);
		trafficDriver leader = Car(5.55f, 112, 1);
		trafficLights lamps = follower.lightsScript;
		Engine.Step();
		leader.speed = 5;
		Scene.Run(0.3f);
		Assert.Equal(1, lamps.flashState);
		Assert.True(lamps.BLL.gameObject.activeSelf && lamps.BLR.gameObject.activeSelf);
		Scene.Run(0.8f);
		Assert.True(lamps.RBL.gameObject.activeSelf && lamps.FBL.gameObject.activeSelf);
		Assert.False(lamps.RBR.gameObject.activeSelf || lamps.FBR.gameObject.activeSelf);
		Scene.Run(0.5f);
		Assert.False(lamps.RBL.gameObject.activeSelf);
		Assert.Equal(2, follower.lane);
		Scene.Run(2.5f);
		Assert.Equal(0, lamps.flashState);
		Assert.True(follower.transform.position.x < 5.3f);
	}

	[Fact]
	public void CrashHandsTheCarToPhysicsFlashesAndRemovesIt() {
		Race();
		// Placed just ahead in the player's own lane, it crashes within 0.1 s. Physics takes over
		// with gravity and forward speed, flashState 3 lights the brake lamps and both indicators,
		// and within six seconds the car is destroyed and removed from the count and the list.
		trafficDriver car = Car(1.85f, 24, 2);
		Scene.Run(0.1f);
		Rigidbody rb = car.GetComponent<Rigidbody>();
		Assert.True(car.crashed && car.dying);
		Assert.False(rb.isKinematic);
		Assert.True(rb.useGravity && rb.velocity.z > 0);
		Assert.Equal(3, car.lightsScript.flashState);
		Scene.Run(1);
		Assert.True(car.lightsScript.RBL.gameObject.activeSelf && car.lightsScript.RBR.gameObject.activeSelf);
		Assert.True(car.lightsScript.BLL.gameObject.activeSelf);
		Scene.Run(5);
		Assert.True(car == null);
		Assert.Equal(0, world.trafficCountF);
		Assert.Empty(world.liveTrafficF);
	}

	[Fact]
	public void EngineSoundFollowsDistanceAndSpeed() {
		Race();
		trafficDriver near = Car(5.55f, 40, 1), far = Car(5.55f, 200, 1);
		Scene.Run(1.2f);
		near.speed = 5;
		Scene.Run(0.3f);
		AudioSource engine = near.GetComponent<trafficAudio>().Engine;
		Assert.True(engine.enabled);
		// Pitch is 0.1 per unit of speed plus 0.7, so 1.2 at speed 5; the car at 200 has its
		// engine off with pitch still 2.
		Assert.Equal(0.1f * near.speed + 0.7f, engine.pitch, 0.001f);
		Assert.False(far.GetComponent<trafficAudio>().Engine.enabled);
		Assert.Equal(2, far.GetComponent<trafficAudio>().Engine.pitch);
	}

	[Fact]
	public void WheelsSpinSteerAndSitOnTheRoad() {
		Race();
		player.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 16);
		// Placed 1.5 off its lane centre, so it must steer: the front mount turns 35 times steer
		// over speed, the rear mount stays straight, and every mount sits at 0.35.
		trafficDriver car = Car(5.55f - 1.5f, 20, 1);
		tfcWheelParent[] mounts = car.GetComponentsInChildren<tfcWheelParent>();
		Scene.Run(1.1f);
		foreach (tfcWheelParent mount in mounts) Assert.Equal(0.35f, mount.transform.position.y, 0.001f);
		float turn = mounts[0].transform.localEulerAngles.y;
		turn = turn > 180 ? turn - 360 : turn;
		Assert.True(Mathf.Abs(turn) > 0.1f);
		Assert.Equal(35 * car.steer / car.speed, turn, 0.01f);
		Assert.Equal(0, mounts[2].transform.localEulerAngles.y, 0.001f);
		Assert.NotEqual(0, car.GetComponentsInChildren<tfcWheelRoatate>()[0].transform.localEulerAngles.x, 1);
	}

	/// <summary>
	/// Collects one component type from all three road pieces.
	/// </summary>
	T[] OnRoads<T>() => new[] { world.road1, world.road2, world.road3 }.SelectMany(r => r.GetComponentsInChildren<T>()).ToArray();

	[Fact]
	public void FarObjectsAreCulled() {
		Race();
		player.position = new Vector3(1.85f, 0, 100);
		// With the player at z 100 the near car is 30 away and keeps its shadow, and the far car
		// is 100 away and loses it; trees show within 250, tree shadows and foliage within 100.
		trafficDriver near = Car(5.55f, 130, 1), far = Car(5.55f, 200, 1);
		Scene.Run(1.1f);
		foreach (treeHandler t in OnRoads<treeHandler>())
			Assert.Equal(Vector3.Distance(t.transform.position, player.position) < 250, t.GetComponent<Renderer>().enabled);
		foreach (treesShadowHandler t in OnRoads<treesShadowHandler>())
			Assert.Equal(Vector3.Distance(t.transform.position, player.position) < 100, t.GetComponent<Renderer>().enabled);
		foreach (foilageHandler t in OnRoads<foilageHandler>())
			Assert.Equal(Vector3.Distance(t.transform.position, player.position) < 100, t.GetComponent<Renderer>().enabled);
		Assert.True(near.GetComponent<trafficShadwoHandler>().shadow.activeSelf);
		Assert.False(far.GetComponent<trafficShadwoHandler>().shadow.activeSelf);
	}
}
