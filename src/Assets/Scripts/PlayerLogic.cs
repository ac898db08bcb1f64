/*
 * Singleton, assigned in Awake, that moves the player's rigidbody to a level's entry point and
 * picks a material by world index. Worlds other than 0 and 1 keep the current material. Deaths are
 * forwarded to GameManager.
 */
using UnityEngine;

public class PlayerLogic : MonoBehaviour
{
	private static PlayerLogic instance;
	[SerializeField]
	private CustomRenderer cr;
	
	[SerializeField]
	private Material w1Material, w2Material;
	
	void Awake()
	{
		instance = this;
	}
	
	public static PlayerLogic Instance
	{
		get { return instance; }
	}
	
	public void EnterLevel(LevelEntryPoint entry)
	{
		gameObject.rigidbody.position = entry.Position;
		
		if (GameManager.Instance.CurrentWorld == 0)
		{
			cr.SetMaterial(w1Material);
		}
		else if (GameManager.Instance.CurrentWorld == 1)
		{
			cr.SetMaterial(w2Material);
		}
	}
	
	public void ExitLevel()
	{
		
	}
	
	public void KillPlayer(string deathName)
	{
		GameManager.Instance.KillPlayer(deathName);
	}
}
