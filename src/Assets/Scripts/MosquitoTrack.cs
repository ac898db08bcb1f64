/*
 * Holds the control points of a 2D spline, in this object's local space, and samples positions and
 * closest points through QuadraticBezierSpline2D. It also carries a chase distance that other code
 * reads. When the object is selected and showDisplay is set, the editor draws that distance as
 * spheres along the curve.
 */
using UnityEngine;

public class MosquitoTrack : MonoBehaviour
{
	[HideInInspector] [SerializeField]
	public Vector2[] splinePoints;
	
	[SerializeField]
	private float velocity;
	
	[SerializeField]
	private CurveType curveType;
	
	[SerializeField]
	private float chaseDistance = 4.0f;
	
	public float ChaseDistance
	{
		get { return chaseDistance; }
	}
	
	public CurveType CurveType
	{
		get { return curveType; }
	}
	
	public Vector2 GetPosition(float position)
	{
		return QuadraticBezierSpline2D.EvaluateSplinePosition(position, splinePoints, curveType);
	}
	
	public ClosestPoint2D GetClosestPoint(Vector2 position)
	{
		return QuadraticBezierSpline2D.GetClosestPoint(position, splinePoints, curveType, 20);
	}
	
	// Visualization code
	public bool showDisplay = false;
	
	void OnDrawGizmos ()
	{
		QuadraticBezierSpline2D.DrawGizmos(splinePoints, curveType, this.transform);
	}
	
	void OnDrawGizmosSelected()
	{
		if (!showDisplay)
			return;
		for (int i = 0; i < splinePoints.Length*2; i++)
		{
			// Takes twice as many samples as there are control points, spread from 0 to 1
			// inclusive; with 3 points, i runs 0 to 5 and ratio is i/5.
			float ratio = (float)i/(float)(splinePoints.Length*2 - 1);
			Vector2 pos = QuadraticBezierSpline2D.EvaluateSplinePosition(ratio, splinePoints, curveType);
			
			Gizmos.color = new Color(1, 1, 1, 1);
			Gizmos.DrawWireSphere(this.transform.TransformPoint(pos), chaseDistance);
			
			Gizmos.color = new Color(0, 0, 1, 0.15f);
			Gizmos.DrawSphere(this.transform.TransformPoint(pos), chaseDistance);
		}
	}
}
