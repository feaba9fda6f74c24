/*
 * Reads device tilt relative to the pose captured by Init and smooths it with an exponential
 * low-pass filter. GetInstance creates one shared instance on first use, though the constructor
 * also makes any newly built instance the shared one. The sensitivity setting is a reversed view
 * of the filter's kernel width.
 */
using UnityEngine;

public class Accelerometer
{
	private Vector3 iniA;
	private Vector3 negA;
	private Vector3 posA;
	private float AccelerometerUpdateInterval = 1.0f / 60.0f;
	private float LowPassKernelWidthInSeconds = 1.0f;
	private float LowPassFilterFactor;
	private Vector3 lowPassValue = Vector3.zero;
	private static Accelerometer instance;
	public float SenMax = 5.9f;
	public float SenMin = 1f;
	
	public Accelerometer()
	{
		instance = this;
		// The filter factor is interval over kernel width: 1/60 over 1 gives about 0.0167, so each
		// call moves about 1.7% of the way toward the new reading.
		LowPassFilterFactor = AccelerometerUpdateInterval / LowPassKernelWidthInSeconds;
		Init();
	}
	public static Accelerometer GetInstance()
	{
		if(instance == null)
		{
			instance = new Accelerometer();
		}
		return instance;
	}
	public void Init()
	{
		iniA = Input.acceleration;
		lowPassValue = Vector3.zero;
		negA = Vector3.zero;
		negA.x = iniA.x - -1;
		negA.y = iniA.y - -1;
		negA.z = iniA.z - -1;
		posA = Vector3.zero;
		posA.x = 1 - iniA.x;
		posA.y = 1 - iniA.y;
		posA.z = 1 - iniA.z;
	}
	public Vector3 GetAcceleration()
	{
		// Subtracting iniA makes the pose at the last Init read as zero. Init also clears
		// lowPassValue, so smoothing restarts from rest.
		Vector3 acceleration = Input.acceleration - iniA;
        lowPassValue = Vector3.Lerp(lowPassValue, acceleration, LowPassFilterFactor);
		return lowPassValue;
	}
	public float GetSensitivity()
	{
		// Sensitivity s maps to kernel width 6 - s: s = 1 (SenMin) gives width 5 and factor 1/300,
		// while s = 5.9 (SenMax) gives width 0.1 and factor about 1/6, a faster response.
		return 6 - LowPassKernelWidthInSeconds;
	}
	public void SetSensitivity(float sensitivity)
	{
		LowPassKernelWidthInSeconds = 6 - sensitivity;
		LowPassFilterFactor = AccelerometerUpdateInterval / LowPassKernelWidthInSeconds;
	}
}
