/*
 * Fires OnPlayerExit whenever a collider on the player layer enters this object's trigger, and
 * nothing fires without subscribers. Its gameplay lifecycle hooks are empty.
 */
using UnityEngine;
using raldatec;

public class LevelExitPoint : MonoBehaviour, IGameplayBehaviour {
	
	public event System.Action OnPlayerExit;
	
	public Vector3 Position{get{return transform.position;}}
	
	public void OnLevelComplete()
	{	
	}
	
	public void OnLevelBegan()
	{
	}
	
	public void ResetLevel()
	{
	}
	
	public void OnPlayerDeath()
	{
	}
	
	private void OnTriggerEnter(Collider col)
	{
		if(col.gameObject.layer == Constants.Layer_Player)
		{
			if(OnPlayerExit != null)
			{
				OnPlayerExit();
			}
		}
	}
}
