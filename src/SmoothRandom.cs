/*
 * Shares one lazily built FractalNoise and samples it along a time-driven input for smooth values.
 */
using UnityEngine;

public class SmoothRandom
{

	private static FractalNoise s_Noise;

	// Get a noisy vector3
	public static Vector3 GetVector3 (float speed)
	{
		float noiseBase = Time.time * 0.01f * speed;
		return new Vector3 (Get().HybridMultifractal(noiseBase, 15.73f, 0.58f), 
		                    Get().HybridMultifractal(noiseBase, 63.94f, 0.58f),
		                    Get().HybridMultifractal(noiseBase, 0.2f, 0.58f));
		
	}

	// Get a noisy float value
	public static float Get (float speed)
	{
		float noiseBase = Time.time * 0.01f * speed;
		// The extra 0.01 makes this input change 100 times slower than in GetVector3 at the same
		// speed.
		return Get().HybridMultifractal(noiseBase * 0.01f, 15.7f, 0.65f);
	}

	private static FractalNoise Get ()
	{
		if (s_Noise == null) {
			s_Noise = new FractalNoise (1.27f, 2.04f, 8.36f);
		}
		
		return s_Noise;
	}
}
