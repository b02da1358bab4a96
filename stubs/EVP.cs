// Stand-in for the EVP vehicle physics package: a plain drive model on the car's Rigidbody.
using System;
using UnityEngine;

namespace EVP {
	public class VehicleController : MonoBehaviour {
		public float throttleInput, brakeInput, steerInput, handbrakeInput;
		public float maxSteerAngle = 35;
		public float maxDriveForce = 2000, maxBrakeForce = 3000, maxSpeedForward = 27;

		// signed speed along the car's forward, in m/s
		public float speed {
			get { Rigidbody rb = GetComponent<Rigidbody>(); return rb == null ? 0 : Vector3.Dot(rb.velocity, transform.forward); }
		}

		void FixedUpdate() {
			Rigidbody rb = GetComponent<Rigidbody>();
			if (rb == null || rb.isKinematic) return;
			float dt = Time.fixedDeltaTime, v = speed;
			Vector3 side = rb.velocity - transform.forward * v;
			v += throttleInput * maxDriveForce / rb.mass * dt;
			float brake = Math.Max(brakeInput, handbrakeInput) * maxBrakeForce / rb.mass * dt;
			v = v > 0 ? Math.Max(0, v - brake) : Math.Min(0, v + brake);
			v = Mathf.Clamp(v, -maxSpeedForward, maxSpeedForward);
			transform.Rotate(0, steerInput * maxSteerAngle * v * 0.05f * dt, 0);
			// the tyres take up most of any sideways slip; nothing moves the car up or down
			side.y = 0;
			rb.velocity = transform.forward * v + side * 0.9f;
		}
	}

	/// <summary>While enabled, feeds the keyboard axes into the VehicleController beside it.</summary>
	public class VehicleStandardInput : MonoBehaviour {
		void Update() {
			VehicleController car = GetComponent<VehicleController>();
			car.throttleInput = Input.GetAxis("Vertical");
			car.steerInput = Input.GetAxis("Horizontal");
		}
	}
}
