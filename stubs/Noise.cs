// Stands in for Unity's sample Perlin and FractalNoise scripts: own seeded 2D gradient noise and its fractal sum.
using System;

public class Perlin {

	private static readonly int[] perm = BuildPermutation();

	private static int[] BuildPermutation() {
		Random random = new Random(306);
		int[] p = new int[512];
		for (int i = 0; i < 256; i++)
			p[i] = i;
		for (int i = 255; i > 0; i--) {
			int j = random.Next(i + 1);
			int t = p[i]; p[i] = p[j]; p[j] = t;
		}
		for (int i = 0; i < 256; i++)
			p[i + 256] = p[i];
		return p;
	}

	// Dot product of the corner's gradient (one of 8 unit-ish directions) with the offset (x, y).
	private static float Grad(int hash, float x, float y) {
		switch (hash & 7) {
		case 0: return x + y;
		case 1: return -x + y;
		case 2: return x - y;
		case 3: return -x - y;
		case 4: return x;
		case 5: return -x;
		case 6: return y;
		default: return -y;
		}
	}

	private static float Fade(float t) {
		return t * t * t * (t * (t * 6 - 15) + 10);
	}

	public float Noise(float x) {
		return Noise(x, 0f);
	}

	/// <summary>Gradient noise, roughly in -1..1, 0 at integer points.</summary>
	public float Noise(float x, float y) {
		int xi = (int)Math.Floor(x), yi = (int)Math.Floor(y);
		float xf = x - xi, yf = y - yi;
		xi &= 255;
		yi &= 255;
		float u = Fade(xf), v = Fade(yf);
		float n00 = Grad(perm[perm[xi] + yi], xf, yf);
		float n10 = Grad(perm[perm[xi + 1] + yi], xf - 1, yf);
		float n01 = Grad(perm[perm[xi] + yi + 1], xf, yf - 1);
		float n11 = Grad(perm[perm[xi + 1] + yi + 1], xf - 1, yf - 1);
		float nx0 = n00 + u * (n10 - n00);
		float nx1 = n01 + u * (n11 - n01);
		return nx0 + v * (nx1 - nx0);
	}
}

public class FractalNoise {

	private readonly Perlin noise = new Perlin();
	private readonly float lacunarity, octaves;
	private readonly float[] exponents;

	public FractalNoise(float inH, float inLacunarity, float inOctaves) {
		lacunarity = inLacunarity;
		octaves = inOctaves;
		exponents = new float[(int)octaves + 1];
		float frequency = 1f;
		for (int i = 0; i < exponents.Length; i++) {
			exponents[i] = (float)Math.Pow(frequency, -inH);
			frequency *= lacunarity;
		}
	}

	/// <summary>Hybrid multifractal: each octave is weighted by the running signal, so rough areas get rougher.</summary>
	public float HybridMultifractal(float x, float y, float offset) {
		float result = (noise.Noise(x, y) + offset) * exponents[0];
		float weight = result;
		x *= lacunarity;
		y *= lacunarity;
		int i;
		for (i = 1; i < (int)octaves; i++) {
			if (weight > 1f)
				weight = 1f;
			float signal = (noise.Noise(x, y) + offset) * exponents[i];
			result += weight * signal;
			weight *= signal;
			x *= lacunarity;
			y *= lacunarity;
		}
		float remainder = octaves - (int)octaves;
		if (remainder > 0f)
			result += remainder * (noise.Noise(x, y) + offset) * exponents[i];
		return result;
	}
}
