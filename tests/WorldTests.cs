/*
 * Checks how worldControl builds and moves the world: three road pieces around the player,
 * upgrades from saved data applied to the car, road pieces swapped as the player drives on, and
 * everything shifted back to the origin when the player gets far from it.
 */
using EVP;
using UnityEngine;
using Xunit;

public class WorldTests : GameTest {
	worldControl world => worldControl.wc;
	Transform player => worldControl.wc.playerTransform;

	[Fact]
	public void WorldSetUpLoadsTrackAndCarAndAppliesUpgrades() {
		DATA data = Scene.StartData("roads2", "car1", 2);
		// The upgrades are saved before the race so its own data load reads them: power 2 gives
		// 1.2 times 6000 drive force, speed 5 gives 1.5 times 45 top speed, and brake force stays
		// 12000.
		data.carUpgradePower[0] = 2;
		data.carUpgradeSpeed[0] = 5;
		data.save();
		Scene.Race("roads2", "car1", 2, 1, 3);
		Assert.Equal(3, GameObject.FindGameObjectsWithTag("Road").Length);
		// The pieces lie 250 apart: road3 behind, road2 in the middle at zero, road1 ahead.
		Assert.Equal(new Vector3(0, 0, -250), world.road3.transform.position);
		Assert.Equal(new Vector3(0, 0, 250), world.road1.transform.position);
		Assert.Equal("car1(Clone)", player.gameObject.name);
		Assert.Equal(world.road2.plrStartPos.position, player.position);
		Assert.Same(world.road2.plrStartPos, world.playerResetPos);
		VehicleController car = player.GetComponent<VehicleController>();
		Assert.Equal(6000 * 1.2f, car.maxDriveForce, 2);
		Assert.Equal(45 * 1.5f, car.maxSpeedForward, 2);
		Assert.Equal(12000, car.maxBrakeForce, 2);
	}

	[Fact]
	public void EnteringEndBoxAddsPieceAheadAndDropsRearOnce() {
		Scene.Race("roads1", "car1", 2, 1, 0);
		road rear = world.road3, middle = world.road2, front = world.road1;
		// Driving from z 230 reaches the middle piece's end box. The rear piece is destroyed, the
		// others move back one slot, and a new front piece goes to 500. The old middle loses its
		// collider, so a second pass from 230 adds nothing.
		player.position = new Vector3(1.85f, 0, 230);
		player.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 20);
		Scene.Run(1);
		Assert.True(rear == null);
		Assert.Same(middle, world.road3);
		Assert.Same(front, world.road2);
		Assert.Equal(new Vector3(0, 0, 500), world.road1.transform.position);
		Assert.Same(front.plrStartPos, world.playerResetPos);
		Assert.Null(middle.GetComponent<Collider>());

		road newest = world.road1;
		player.position = new Vector3(1.85f, 0, 230);
		Scene.Run(1);
		Assert.Same(newest, world.road1);
		Assert.Equal(3, GameObject.FindGameObjectsWithTag("Road").Length);
	}

	[Fact]
	public void OriginShiftsPast900Units() {
		Scene scene = Scene.Race("roads1", "car1", 2, 1, 0);
		GameObject car = Object.Instantiate(scene.trafficPrefab, new Vector3(610, 0, 830), Quaternion.identity);
		// At 600, 800 the player is 1000 from the origin, past 900, so everything shifts by -600,
		// -800 and a car at 610, 830 ends at 10, 30; at z 899 nothing shifts.
		player.position = new Vector3(600, 1, 800);
		Engine.Step();
		Assert.Equal(new Vector3(0, 1, 0), player.position);
		Assert.Equal(new Vector3(-600, 0, -800), world.road2.transform.position);
		Assert.Equal(10, car.transform.position.x, 3);
		Assert.Equal(30, car.transform.position.z, 0);

		player.position = new Vector3(0, 0, 899);
		Engine.Step();
		Assert.Equal(899, player.position.z);
	}
}
