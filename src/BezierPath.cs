using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Smooth curve through points: one cubic Bezier segment between each pair of neighbours, with
/// Catmull-Rom style tangents times scale as control points.
/// </summary>
public class BezierPath {

	protected const int SEGMENT_SAMPLES = 10;
	protected List<Vector3> controlPoints = new List<Vector3>();

	/// <summary>
	/// Four control points per segment (shared ends): p[i], two handles, p[i + 1].
	/// </summary>
	public void Interpolate(List<Vector3> points, float scale) {
		controlPoints.Clear();
		for (int i = 0; i < points.Count - 1; i++) {
			Vector3 prev = i > 0 ? points[i - 1] : points[i];
			Vector3 afterNext = i + 2 < points.Count ? points[i + 2] : points[i + 1];
			controlPoints.Add(points[i]);
			controlPoints.Add(points[i] + (points[i + 1] - prev) * scale);
			controlPoints.Add(points[i + 1] - (afterNext - points[i]) * scale);
		}
		controlPoints.Add(points[points.Count - 1]);
	}

	/// <summary>
	/// SEGMENT_SAMPLES points per segment, from the first point to the last.
	/// </summary>
	public List<Vector3> GetDrawingPoints2() {
		List<Vector3> drawingPoints = new List<Vector3>();
		drawingPoints.Add(controlPoints[0]);
		for (int i = 0; i + 3 < controlPoints.Count; i += 3) {
			for (int j = 1; j <= SEGMENT_SAMPLES; j++) {
				float t = j / (float)SEGMENT_SAMPLES;
				float u = 1 - t;
				drawingPoints.Add(controlPoints[i] * (u * u * u) + controlPoints[i + 1] * (3 * u * u * t)
					+ controlPoints[i + 2] * (3 * u * t * t) + controlPoints[i + 3] * (t * t * t));
			}
		}
		return drawingPoints;
	}
}
