/*
 * Moves a target object along a 2D spline by advancing a 0 to 1 parameter at velocity per second.
 * It either wraps from 1 back to 0 or bounces between the two ends.
 */
using UnityEngine;

public class SplineMover : MonoBehaviour
{
	[HideInInspector] [SerializeField]
	public Vector2[] splinePoints;
	
	[SerializeField]
	private float velocity;
	
	[SerializeField]
	private CurveType curveType;
	
	float position = 0;
	
	[SerializeField]
	private Transform transform;
	
	[SerializeField]
	private Transform targetObject;
	
	[SerializeField]
	private bool pingPong = false;
	
	void Awake()
	{
		transform = GetComponent<Transform>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (pingPong)
		{
			position = position + Time.deltaTime * velocity;
			if (position <= 0)
			{
				// Reflects an overshoot back into range and flips the direction; for example, 1.1
				// becomes 0.9 and velocity turns negative.
				position = Mathf.Clamp01( -position );
				velocity = Mathf.Abs(velocity);
			}
			else if (position >= 1)
			{
				position = Mathf.Clamp01(2-position);
				velocity = -Mathf.Abs (velocity);
			}
		}
		else
			position = (((position + Time.deltaTime * velocity) % 1) + 1) % 1;
		
		Vector2 pos = QuadraticBezierSpline2D.EvaluateSplinePosition(position, splinePoints, curveType);
		targetObject.localPosition = pos;
	}
	
	void OnDrawGizmos ()
	{
		QuadraticBezierSpline2D.DrawGizmos(splinePoints, curveType, transform);
	}
}
