using UnityEngine;

public class FractionalBrownianMotion
{
	// default values should produce decent mountains
	public static float Sample(
		float x, float y, 
		float scale = 1f, 
		int octaves = 8, 
		float persistence = 0.5f, 
		float lacunarity = 2f, 
		bool absoluteValue = false, 
		bool invert = false, 
		float power = 1f)
	{
		float total = 0;
		float totalAmplitude = 0;
		float amplitude = 1;
		float frequency = scale;
		
		// each 'octave' is a layer of Perlin noise
		for(int octave = 0; octave < octaves; octave++) {
            // Clamped because PerlinNoise can stray slightly outside 0..1.
            total += Mathf.Clamp(Mathf.PerlinNoise(x * frequency, y * frequency), 0.0f, 1.0f) * amplitude;
			totalAmplitude += amplitude;
			amplitude *= persistence;
			frequency *= lacunarity;
		}
		
		// Dividing by the summed amplitudes keeps the result in 0..1; with the defaults that sum
		// is 1+0.5+...+1/128, about 1.99. Zero octaves gives 0/0, which is NaN.
		total /= totalAmplitude;
		
		// this is the FBm morph, use this to get Billowy and RidgedMF fractals
		if(absoluteValue)
			total = Mathf.Abs(total * 2 - 1);
			
		// this is basically just for aesthetics
		if(invert)
			total = 1 - total;
		
		// should range from 0 to 1, with 1 being the very peak of a mountain or ridge
		if(power != 1f)
			total = Mathf.Pow(total, power);
			
		return total;
	}
}
