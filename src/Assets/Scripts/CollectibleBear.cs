/*
 * A bear the player collects once per level run: entering its trigger hides its renderers and
 * plays the sound chosen by teddyIndex, and OnLevelBegan makes it collectable and visible again.
 */
using UnityEngine;

public class CollectibleBear : MonoBehaviour, IGameplayBehaviour
{
	[SerializeField] int teddyIndex;
	
	public bool Collected;
	
	public void OnLevelComplete ()
	{
	}
	
	public void OnLevelBegan ()
	{
		Collected = false;
		SetVisible(true);
	}
	
	public void ResetLevel ()
	{
	}
	
	public void OnPlayerDeath ()
	{
	}
	
	void SetVisible(bool visible)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
			r.enabled = visible;
	}
	
	void OnTriggerEnter(Collider col)
	{
		// Requires both the player layer and a PlayerControl; the Collected flag stops a second
		// contact from replaying the sound.
		if (Collected || col.gameObject.layer != Constants.Layer_Player || col.gameObject.GetComponent<PlayerControl>() == null)
			return;
		
		Collected = true;
		SetVisible(false);
		SoundEffects.Instance.PlayTeddy(teddyIndex);
	}
}
