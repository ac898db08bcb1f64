/*
 * Holds each world's list of levels and, for each level, the build index, root object name and
 * unlock threshold set in the inspector. A Level loads its scene additively, finds the root object
 * by name along with its LevelManager, and forwards start, completion and death messages to it.
 */
using UnityEngine;
using System;

[Serializable]
public class World
{
	public Level[] levelContainers;
}

[Serializable]
public class Level
{
	[SerializeField] private int levelID;
	[SerializeField] private string levelName;
	
	[SerializeField] private int bearLockCount;
	
	private GameObject instance;
	private LevelManager level;
	
	public int BearLockCount{get{return bearLockCount;}}
	
	/// <summary>
	/// The first call loads the scene and tries to find it at once, and if that misses, GameManager
	/// keeps calling FindLevel. Later calls restart the loaded level.
	/// </summary>
	public void LoadLevel()
	{
		if(!IsLevelLoaded)
		{
			Application.LoadLevelAdditive(levelID);
			instance = GameObject.Find(levelName);
			if(instance != null)
			{
				level = instance.GetComponent<LevelManager>();
			}
		}
		else
		{
			BeginLevel();
		}
	}
	
	public void FindLevel()
	{
		instance = GameObject.Find(levelName);
		if(instance != null)
		{
			level = instance.GetComponent<LevelManager>();
		}
		if(level != null)
		{
			BeginLevel();
		}
	}
	
	public void UnloadLevel()
	{
		if(instance != null && !instance.active)
		{
			GameObject.Destroy(instance);
		}
	}
	
	private void BeginLevel()
	{
		if(level != null)
		{
			level.SendOnLevelBegan();	
		}
		else
		{
			Debug.LogError("level not found");
		}
	}
	
	public void EndLevel()
	{
		if(level != null)
		{
			level.SendOnLevelComplete();
		}
	}
	
	/// <summary>
	/// Both the object and its LevelManager must be found, and BearCount, LevelStartTime and
	/// LevelComplete are valid only once this is true.
	/// </summary>
	public bool IsLevelLoaded{get{return  instance != null && level != null;}}
	
	public int BearCount
	{
		get
		{
			return level.BearCount;
		}
	}
	
	public void Deactivate()
	{
		if(instance != null)
		{
			instance.SetActive(false);
		}
	}
	
	public float LevelStartTime{get{return level.LevelStartTime;}}
	
	public bool LevelComplete
	{
		get
		{
			return level.LevelComplete;
		}
	}
	
	public LevelManager LevelManager
	{
		get
		{
			return level;
		}
	}
	
	public void SendOnLevelComplete()
	{
		level.SendOnLevelComplete();
	}

	public void SendOnPlayerDeath()
	{
		level.SendOnPlayerDeath();
	}
}
