using UnityEngine;

public static class Smoothing
{
	// Critically damped spring towards target; smoothTime is roughly the time to get there.
	public static float SpringSmooth(float current, float target, ref float velocity, float smoothTime, float deltaTime)
	{
		float omega = 2f / smoothTime;
		float x = current - target;
		float decay = (float)System.Math.Exp(-omega * deltaTime);
		float temp = (velocity + omega * x) * deltaTime;
		velocity = (velocity - omega * temp) * decay;
		float result = target + (x + temp) * decay;
		// Arrived once what is left of the distance and the speed is negligible.
		if (Mathf.Abs(result - target) < 1e-4f && Mathf.Abs(velocity) < 1e-4f)
		{
			velocity = 0f;
			return target;
		}
		return result;
	}
	
	public static float SinusoidalEaseOut(float t)
	{
		return Mathf.Sin(Mathf.Clamp01(t) * Mathf.PI * 0.5f);
	}
}
