/*
 * Tracks recent contact with the player hitbox. Contact resets a counter that each physics step
 * increments, so PlayerInRange stays true for about five steps after the last contact.
 */
using UnityEngine;

public class StabberBox : MonoBehaviour, IGameplayBehaviour
{
	int playerInRange;
	public int deathIDX = -1;
	
	public Vector3 Position
	{
		get { return transform.position; }
	}
	
	public void OnLevelComplete ()
	{
	}
	
	public void OnLevelBegan ()
	{
		
	}
	
	public void ResetLevel ()
	{
		
	}
	
	public void OnPlayerDeath ()
	{
	}
	
	public bool PlayerInRange
	{
		get { return playerInRange < 5; }
	}
	
	void FixedUpdate()
	{
		playerInRange++;
	}
	
	void OnTriggerStay(Collider col)
	{
		if (col.gameObject.layer == Constants.Layer_Player) // "PlayerHitbox" layer
		{
			playerInRange = 0;
		}
	}
}
