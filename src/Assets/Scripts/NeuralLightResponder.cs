/*
 * Drives a VertexLight's intensity from a Neuron. While the neuron is active, the target pulses on
 * a sine wave whose speed rises as the neuron's timer nears its duration. Otherwise it rests at
 * the deactivation level, and each frame the light springs toward the target.
 */
using UnityEngine;

public class NeuralLightResponder : MonoBehaviour, IGameplayBehaviour
{
	[SerializeField] Neuron neuron;
	[SerializeField] VertexLight light;
	[SerializeField] float activationIntensity;
	[SerializeField] float deactivationIntensity;
	
	float targetIntensity;
	float velocity;
	float timer;
	
	public void OnLevelComplete ()
	{
		
	}
	
	public void OnLevelBegan ()
	{
		light.Intensity = targetIntensity = deactivationIntensity;
	}
	
	public void ResetLevel ()
	{
		
	}
	
	public void OnPlayerDeath ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (neuron.NeuronActivated)
		{
			// Pulse more when time left
			timer += (2 + (neuron.TimerPercent * neuron.TimerPercent)*30) * Time.deltaTime;
			// The factor ranges from 0.7*-0.2 to 0.7*1.8, so at a sine of 1 the target sits 1.26
			// of the range above deactivation, which is past activationIntensity.
			targetIntensity = (activationIntensity-deactivationIntensity)*0.7f*(0.8f + Mathf.Sin(timer))+deactivationIntensity;
		}
		else
		{
			timer = 0;
			targetIntensity = deactivationIntensity;
		}
		
		if (light.Intensity != targetIntensity)
		{
			float val = Smoothing.SpringSmooth(light.Intensity, targetIntensity, ref velocity, 0.15f, Time.deltaTime);
			
			// Snaps within 0.1 so the inequality check stops running the smoother.
			if (Mathf.Abs(val-targetIntensity) < 0.1f)
				val = targetIntensity;
			
			light.Intensity = val;
		}		
	}
	
	void OnDrawGizmos()
	{
		light = GetComponent<VertexLight>();	
	}
}
