/*
 * Acts as a timed switch. While the player stays inside the trigger, the timer is held at zero and
 * the neuron is active. After the player leaves, it switches off once timerDuration seconds pass.
 * Level start and completion reset it to inactive with a full timer.
 */
using UnityEngine;

public class Neuron : MonoBehaviour, IGameplayBehaviour
{
	[SerializeField] float timerDuration = 5;
	float timer;
	bool activated;
	
	public bool NeuronActivated
	{
		get { return activated; }
	}
	
	public void OnLevelComplete ()
	{
		timer = timerDuration;
		activated = false;
	}
	
	public void OnLevelBegan ()
	{
		timer = timerDuration;
		activated = false;
	}
	
	public void ResetLevel ()
	{
	}
	
	public void OnPlayerDeath ()
	{
		
	}
	
	public float TimerPercent
	{
		get { return Mathf.Clamp01(timer/timerDuration); }
	}
	
	private void ActivateNeuron()
	{
		timer = 0;
		activated = true;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Counts only below the duration, so after expiry the timer stops just past it and
		// TimerPercent clamps to 1.
		if (timer < timerDuration)
		{
			timer += Time.deltaTime;
			if (timer > timerDuration)
				activated = false;
		}
	}
	
	void OnTriggerStay (Collider col)
	{
		PlayerControl pc = col.gameObject.GetComponent<PlayerControl>();
		
		if (pc != null)
		{
			ActivateNeuron();
		}
	}
}
