/*
 * Evaluates a 2D curve made of quadratic Bezier segments whose control points are the input points
 * and whose joints are midpoints between neighbours. GetSegment maps a global t in 0..1 to one
 * segment and a local u; position, tangent, length estimation, closest-point search and gizmo
 * drawing all go through it. Closed curves have one segment per point and wrap indices, while open
 * curves have n-2 segments with their ends pinned to the first and last points.
 */
using UnityEngine;

public struct ClosestPoint2D
{
	public float t;
	public float distance;
}

public static class QuadraticBezierSpline2D
{
	static int SegmentCount(Vector2[] points, CurveType type)
	{
		if (type == CurveType.Closed)
			return points.Length;
		// An open curve with fewer than three points still gets one segment; five points give
		// three segments.
		return System.Math.Max(points.Length - 2, 1);
	}
	
	// Finds the segment for t and its start, control and end points; u is the position within the segment.
	static void GetSegment(float t, Vector2[] points, CurveType type, out Vector2 a, out Vector2 c, out Vector2 b, out float u)
	{
		int n = points.Length;
		int count = SegmentCount(points, type);
		float s = Mathf.Clamp01(t) * count;
		// Min keeps t = 1 inside the last segment, e.g. with 3 segments s = 3 gives i = 2 and u =
		// 1 rather than an index past the end.
		int i = System.Math.Min((int)s, count - 1);
		u = s - i;
		
		if (n == 1)
		{
			a = c = b = points[0];
		}
		else if (type == CurveType.Closed)
		{
			c = points[(i + 1) % n];
			a = 0.5f * (points[i] + c);
			b = 0.5f * (c + points[(i + 2) % n]);
		}
		else if (n == 2)
		{
			a = points[0];
			b = points[1];
			c = 0.5f * (a + b);
		}
		else
		{
			c = points[i + 1];
			a = i == 0 ? points[0] : 0.5f * (points[i] + c);
			b = i == count - 1 ? points[n - 1] : 0.5f * (c + points[i + 2]);
		}
	}
	
	public static Vector2 EvaluateSplinePosition(float t, Vector2[] points, CurveType type)
	{
		Vector2 a, c, b;
		float u;
		GetSegment(t, points, type, out a, out c, out b, out u);
		float v = 1f - u;
		return v * v * a + 2f * v * u * c + u * u * b;
	}
	
	public static Vector2 EvaluateSplineTangent(float t, Vector2[] points, CurveType type)
	{
		Vector2 a, c, b;
		float u;
		GetSegment(t, points, type, out a, out c, out b, out u);
		// The factor of the segment count is the chain rule, since u advances count times faster
		// than t, so this is the derivative with respect to the global t.
		return 2f * SegmentCount(points, type) * ((1f - u) * (c - a) + u * (b - c));
	}
	
	public static float GetSplineLength(Vector2[] points, CurveType type, int samples)
	{
		// At least two samples are needed so the loop measures at least one chord; the result is
		// the polyline length through the samples.
		samples = System.Math.Max(samples, 2);
		float length = 0;
		Vector2 previous = EvaluateSplinePosition(0, points, type);
		for (int i = 1; i < samples; i++)
		{
			Vector2 next = EvaluateSplinePosition((float)i / (samples - 1), points, type);
			length += (next - previous).magnitude;
			previous = next;
		}
		return length;
	}
	
	public static ClosestPoint2D GetClosestPoint(Vector2 position, Vector2[] points, CurveType type, int samples)
	{
		samples = System.Math.Max(samples, 1);
		ClosestPoint2D best = new ClosestPoint2D();
		best.distance = float.MaxValue;
		// Takes samples + 1 evenly spaced values of t, both ends included.
		for (int i = 0; i <= samples; i++)
			TryPoint((float)i / samples, position, points, type, ref best);
		
		// Refine around the best sample by halving the step
		float step = 1f / samples;
		// Twelve halvings shrink the step to 1/(samples * 4096), checking each side of the current
		// best each time.
		for (int k = 0; k < 12; k++)
		{
			step *= 0.5f;
			float t = best.t;
			TryPoint(t - step, position, points, type, ref best);
			TryPoint(t + step, position, points, type, ref best);
		}
		return best;
	}
	
	static void TryPoint(float t, Vector2 position, Vector2[] points, CurveType type, ref ClosestPoint2D best)
	{
		if (type == CurveType.Closed)
			t = ((t % 1f) + 1f) % 1f;
		else
			t = Mathf.Clamp01(t);
		float distance = (EvaluateSplinePosition(t, points, type) - position).magnitude;
		if (distance < best.distance)
		{
			best.t = t;
			best.distance = distance;
		}
	}
	
	public static void DrawGizmos(Vector2[] points, CurveType type, Transform transform)
	{
		if (points == null || points.Length < 2)
			return;
		// Draws ten lines per point.
		int steps = points.Length * 10;
		Vector3 previous = transform.TransformPoint(EvaluateSplinePosition(0, points, type));
		for (int i = 1; i <= steps; i++)
		{
			Vector3 next = transform.TransformPoint(EvaluateSplinePosition((float)i / steps, points, type));
			Gizmos.DrawLine(previous, next);
			previous = next;
		}
	}
}
