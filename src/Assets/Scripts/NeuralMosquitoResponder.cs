using UnityEngine;

public class NeuralMosquitoResponder : MonoBehaviour
{
	[SerializeField] Neuron neuron;
	[SerializeField] MosquitoControl mosquito;
	
	// Update is called once per frame
	void Update ()
	{
		// Written every frame, so the stun lasts exactly as long as the neuron is active.
		if (neuron.NeuronActivated)
			mosquito.stunned = true;
		else
			mosquito.stunned = false;
	}
}
