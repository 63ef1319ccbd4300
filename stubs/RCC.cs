// Stand-in for the RCC car-physics asset: car state, no physics.
using UnityEngine;

public class RCC_CarControllerV3 : MonoBehaviour
{
	public enum WheelType { FWD, RWD }

	public WheelType _wheelTypeChoise = WheelType.RWD;
	public bool engineRunning;
	public float speed, steerInput, maxspeed, steerAngle, engineTorque, brakeTorque;

	public void StartEngine() => engineRunning = true;
}

public class RCC_Settings
{
	public enum ControllerType { Mobile, Keyboard }

	public static RCC_Settings Instance { get; } = new();
	public ControllerType controllerType;
	public bool useAccelerometerForSteering, useSteeringWheelForSteering;
}
