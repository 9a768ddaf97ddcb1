/*
 * Three easing curves share the EaseEquation signature, so GetEaseEquationByName can return one by
 * name and falls back to EaseInOutQuad after logging; ParseVector4 reads up to four
 * invariant-culture floats.
 */
using UnityEngine;

/// <summary>
/// Easing equations (start, end, t = 0..1) and small vector helpers
/// </summary>
public static class MathUtils
{
	public delegate float EaseEquation(float start, float end, float t);

	public static float EaseInOutQuad(float start, float end, float t)
	{
		float change = end - start;
		// The curve is split at t = 0.5: with start 0 and end 10, t 0.25 becomes 0.5 and gives
		// 1.25; t 0.5 takes the second branch and gives 5; t 0.75 gives 8.75.
		t *= 2f;
		if (t < 1f)
			return change / 2f * t * t + start;
		t -= 1f;
		return -change / 2f * (t * (t - 2f) - 1f) + start;
	}

	public static float EaseOutQuad(float start, float end, float t)
	{
		float change = end - start;
		return -change * t * (t - 2f) + start;
	}

	public static float EaseInSine(float start, float end, float t)
	{
		float change = end - start;
		return -change * Mathf.Cos(t * (Mathf.PI / 2f)) + change + start;
	}

	/// <summary>
	/// The equation of that name (a transition file's EaseSRTX/Y/Z)
	/// </summary>
	public static EaseEquation GetEaseEquationByName(string name, string xmlFile)
	{
		switch (name)
		{
		case "EaseInOutQuad":
			return EaseInOutQuad;
		case "EaseOutQuad":
			return EaseOutQuad;
		case "EaseInSine":
			return EaseInSine;
		default:
			Utils.LogError("Unsupported ease equation:" + name + ": " + xmlFile);
			return EaseInOutQuad;
		}
	}

	public static float DistanceVector2d(Vector2 a, Vector2 b)
	{
		return Vector2.Distance(a, b);
	}

	/// <summary>
	/// "x,y,z,w" (missing components are 0)
	/// </summary>
	public static Vector4 ParseVector4(string text)
	{
		string[] parts = text.Split(',');
		float[] values = new float[4];
		// Parts past the fourth are ignored; an empty or non-numeric part makes float.Parse throw.
		for (int i = 0; i < parts.Length && i < 4; i++)
		{
			values[i] = float.Parse(parts[i].Trim(), System.Globalization.CultureInfo.InvariantCulture);
		}
		return new Vector4(values[0], values[1], values[2], values[3]);
	}
}
