using UnityEngine;

/// <summary>
/// Owns one level's lifecycle: places the player, forwards lifecycle messages to children, and
/// records when the exit is reached.
/// </summary>
public class LevelManager : MonoBehaviour
{
	[SerializeField] LevelEntryPoint entry;
	[SerializeField] LevelExitPoint exit;
	[SerializeField] CollectibleBear bear1;
	[SerializeField] CollectibleBear bear2;
	[SerializeField] CollectibleBear bear3;
	
	[SerializeField] int musicTrack;
	[SerializeField] int bearLockCount;
	
	bool levelComplete = false;
	float levelStartTime;
	
	public bool LevelComplete
	{
		get { return levelComplete; }
	}
	
	public float LevelStartTime
	{
		get { return levelStartTime; }
	}

	public int BearLockCount {
		get { return bearLockCount; }
	}
	
	// Function to automatically set unique deathID's for each object in this level. Recommended to call this in editor time.
	public void SetDeathIDs()
	{
		// Passing true includes inactive children, so disabled mosquitoes also get IDs.
		MosquitoControl[] m = gameObject.GetComponentsInChildren<MosquitoControl>(true);
		
		for (int i = 0; i < m.Length; i++)
		{
			// -1 marks an unassigned ID; an object that already has one keeps it. A new ID is the
			// object's index in this array, taken only if no other mosquito already holds that
			// value. Otherwise the object stays at -1 and an error is logged.
			if (m[i].deathIDX == -1)
			{
				bool idFree = true;
				for (int j = 0; j < m.Length; j++)
					if (i == m[j].deathIDX)
						idFree = false;
				if (idFree)
				{
					m[i].deathIDX = i;
					m[i].gameObject.name = "MosquitoDeath-" + i;
				}
				else
					Debug.LogError("failed");
			}
		}
		
		// DeathZone IDs are numbered separately from mosquito IDs, so the same number can appear
		// in both sets; the name prefix tells them apart.
		DeathZone[] dz = gameObject.GetComponentsInChildren<DeathZone>(true);
		for (int i = 0; i < dz.Length; i++)
		{
			if (dz[i].deathIDX == -1)
			{
				bool idFree = true;
				for (int j = 0; j < dz.Length; j++)
					if (i == dz[j].deathIDX)
						idFree = false;
				if (idFree)
				{
					dz[i].deathIDX = i;
					dz[i].gameObject.name = "EnvironmentDeath-" + i;
				}
				else
					Debug.LogError("failed");
			}
		}
	}
	
	// This function is called when a signal is receieved signifying the current level is complete
	public void SendOnLevelComplete()
	{
		// Tell all subcomponents that the level should be de-loaded
		BroadcastMessage("OnLevelComplete", SendMessageOptions.DontRequireReceiver);
		
		// Deactivate this level
		gameObject.SetActive(false);
	}
	
	// This function is called when the level has fully loaded and the main menu is exited
	public void SendOnLevelBegan()
	{
		levelComplete = false;
		// Real time is unaffected by Time.timeScale, so pauses and slow-motion still count towards
		// the level time.
		levelStartTime = Time.realtimeSinceStartup;
		
		// Set player position and move the camera to its initial position
		PlayerLogic.Instance.EnterLevel(entry);
		// The player is placed before the level is activated and OnLevelBegan is broadcast, so
		// receivers already see the player at the entry point.
		PlayerControl.Instance.Initialize(entry.Position);
		PlatformerCamera.Instance.ResetCamera();
		
		// Activate this level
		gameObject.SetActive(true);
		
		// Tell all subcomponents that the level has loaded
		BroadcastMessage("OnLevelBegan", SendMessageOptions.DontRequireReceiver);

		MusicManager.Instance.PlayTrack(musicTrack);
	}
	
	public void SendResetLevel()
	{
		// Reset all objects in this level
		BroadcastMessage("ResetLevel", SendMessageOptions.DontRequireReceiver);
	}
	
	// This function is called when the player is determined to be dead
	public void SendOnPlayerDeath()
	{
		// Tell all subcomponents that the player died
		BroadcastMessage("OnPlayerDeath", SendMessageOptions.DontRequireReceiver);
	}
	
	void Update ()
	{
		
	}
	
	// Register to the exit point when this gets enabled
	void OnEnable()
	{
		// Subscribing here and unsubscribing in OnDisable keeps exactly one handler attached while
		// the level is active.
		exit.OnPlayerExit += ExitLevel;
	}
	
	// Deregister from the exit point when this is disabled
	void OnDisable()
	{
		exit.OnPlayerExit -= ExitLevel;
	}
	
	void Start ()
	{
		
	}
	
	// How many of the collectible bears in this level have been collected?
	public int BearCount {
		get {
			int count = 0;
			if (bear1 != null && bear1.Collected)
				count++;
			if (bear2 != null && bear2.Collected)
				count++;
			if (bear3 != null && bear3.Collected)
				count++;
			return count;
		}
	}
	
	void ExitLevel ()
	{
		// Reaching the exit while dead does not complete the level.
		if (GameManager.Instance.PlayerIsDead)
			return;
		
		levelComplete = true;
	}
}
