/*
 * Swings a chain of joint transforms like a pendulum driven by Time.time. Start records each
 * joint's distance from the first joint. Each physics step, Swing lays the joints along an arc
 * whose angle follows amplitude*cos(2t). Timer, TimerDerivative and RopeStrength expose that same
 * phase and its derivative.
 */
using UnityEngine;

public class Rope : MonoBehaviour
{
	private const float maxAmplitude = 45;
	[SerializeField]
	Transform[] joints;
	[SerializeField]
	Transform attachPoint;
	float[] distances;
	float ropeRotation;
	
	public float RopeStrength
	{
		get { return -Mathf.Sin(2*Time.time)*(amplitude/maxAmplitude); }
	}
	
	public float TimerDerivative
	{
		get { return -2*Mathf.Sin(2*Time.time); }
	}
	
	public float Timer
	{
		get { return Mathf.Cos(2*Time.time); }
	}
	
	public Vector2 Position
	{
		get { return attachPoint.position; }
	}
	
	public float amplitude = 45;
	
	// Use this for initialization
	void Start ()
	{
		// Distances must be measured from the rest pose, before Swing first moves the joints.
		distances = new float[joints.Length];
		for (int i = 0; i < joints.Length; i++)
			distances[i] = (joints[i].position - joints[0].position).magnitude;
	}
	
	void Swing()
	{
		ropeRotation = amplitude * Mathf.Cos(2*Time.time);
		
		float angle = Mathf.Deg2Rad *  ropeRotation;
		for (int i = 0; i < joints.Length; i++)
		{
			// Joints bend progressively: with 5 joints they get 0.25, 0.4375, 0.625, 0.8125 and 1
			// times the angle.
			float percent = 0.25f+0.75f*((float)i/(float)(joints.Length-1));
			joints[i].localPosition = distances[i]*(new Vector3(Mathf.Sin(percent*angle), -Mathf.Cos(percent*angle),0));
		}
		
		for (int i = 0; i < joints.Length-1; i++)
		{
			joints[i].LookAt(joints[i+1].position, -Vector3.forward);
		}
		joints[joints.Length-1].localRotation = Quaternion.AngleAxis(ropeRotation, Vector3.up);
	}
	
	void FixedUpdate()
	{
		Swing();
	}
}
