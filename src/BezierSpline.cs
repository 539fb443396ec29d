using UnityEngine;
using System.Collections.Generic;

public static class BezierSpline
{
	// Given a set of knots, return the curve control points used to build a smooth curve
	// Algorithm from http://www.codeproject.com/Articles/31859/Draw-a-Smooth-Curve-through-a-Set-of-D-Points-wit
	public static void GetCurveControlPoints(IList<Vector3> knots, out Vector3[] firstControlPoints, out Vector3[] secondControlPoints)
	{
		if (knots == null) throw new System.ArgumentNullException("knots");

		// Number of Segments
		int n = knots.Count - 1;

		// Fewer than two knots give no segment to build.
		if (n < 1)
			throw new System.ArgumentException("At least two knot points required", "knots");

		if (n == 1) 
		{ 
			// Special case: Bezier curve should be a straight line.
			firstControlPoints = new Vector3[1];
			// 3P1 = 2P0 + P3
			firstControlPoints[0] = (2 * knots[0] + knots[1]) / 3;

			secondControlPoints = new Vector3[1];
			// P2 = 2P1 - P0
			secondControlPoints[0] = 2 * firstControlPoints[0] - knots[0];

			return;
		}

		// Calculate first Bezier control points
		// Right hand side vector
		Vector3[] rhs = new Vector3[n];

		// Set right hand side values
		for (int i = 1; i < n - 1; ++i)
			rhs[i] = 4 * knots[i] + 2 * knots[i + 1];

		// First and last rows differ from the 4/2 interior pattern to give free-end boundary
		// conditions.
		rhs[0]   =  knots[0] + 2 * knots[1];
		rhs[n - 1] = (8 * knots[n - 1] + knots[n]) / 2.0f;
		// Get first control points
		Vector3[] x = GetFirstControlPoints(rhs);

		// Compute second control points from first
		firstControlPoints  = new Vector3[n];
		secondControlPoints = new Vector3[n];
		for (int i = 0; i < n; ++i) 
		{
			firstControlPoints[i] = x[i];
			if (i < n - 1)
				secondControlPoints[i] = 2 * knots[i + 1] - x[i + 1];
			else
				secondControlPoints[i] = (knots[n] + x[n - 1]) / 2;
		}
	}

	/// <summary>
	/// Solves a tridiagonal system for one of coordinates (x or y) of first Bezier control points.
	/// </summary>
	/// <param name="rhs">Right hand side vector.</param>
	private static Vector3[] GetFirstControlPoints(Vector3[] rhs) 
	{
		int n = rhs.Length;
		Vector3[] x  = new Vector3[n];        // Solution vector.
		float[] tmp = new float[n];            // Temp workspace.

		float b = 2.0f;
		x[0] = rhs[0] / b;

		for (int i = 1; i < n; i++)     // Decomposition and forward substitution.
		{
			tmp[i] = 1 / b;
			b = (i < n - 1 ? 4.0f : 3.5f) - tmp[i];
			x[i] = (rhs[i] - x[i - 1]) / b;
		}

		for (int i = 1; i < n; i++)
			x[n - i - 1] -= tmp[n - i] * x[n - i]; // Backsubstitution.

		return x;
	}
}
