/*
 * Runs the game's single menu-and-level state machine. Public actions called from menus check the
 * current MenuState, then start TransitionState, which deactivates the outgoing menu, activates
 * the incoming one, shows or hides the player object and sets the time scale. Levels sit in
 * serialized worlds of Level containers: LoadLevel starts one, LateUpdate polls until it is found
 * and detects completion, and LevelComplete records stars and picks the next screen. Progress is a
 * best star count per level kept in PlayerPrefs, and a level unlocks when the summed stars reach
 * its lock count. Awake publishes the static instance, and Start migrates saved keys, loads
 * options and shows only the home menu.
 */
using UnityEngine;
using System.Collections;
using raldatec;

public class GameManager : MonoBehaviour {
	/// <summary>
	/// Values are chosen in LoadLanguage from a stored integer, where 0, 1 and 2 map to the first
	/// three members.
	/// </summary>
	private enum GameLanguage {
		English,
		Russian,
		SimplifiedChinese,
		Italian
	}
	
	//Options
	private const string SCREEN_CONTROLS = "ScreenControls";
	private const string AUDIO_ENABLED = "AudioEnabled";
	private const string LANGUAGE_KEY = "Language";
	
	/// <summary>
	/// If this key is absent at startup, LoadVersion runs the level-index migration.
	/// </summary>
	private const string VERSION_KEY = "VERSION";
	/// <summary>
	/// Written under VERSION_KEY on every start.
	/// </summary>
	private const int version = 2;
	
	public bool debugMode = true;
	
	/// <summary>
	/// Set in Awake, so if more than one GameManager wakes, the last one wins.
	/// </summary>
	private static GameManager instance;
	
	//Options
	private bool audioEnabled = true;
	private bool onScreenControls = true;
	
	[SerializeField] private GameObject GUIRoot;
	[SerializeField] private World[] worlds;
	
	//Menu
	[SerializeField] private MenuController homeMenu;
	[SerializeField] private MenuController worldMenu;
	[SerializeField] private MenuController levelMenu1;
	[SerializeField] private MenuController levelMenu2;
	
	//Game
	[SerializeField] private MenuController gameMenu;
	[SerializeField] private MenuController pauseMenu;
	[SerializeField] private MenuController deathMenu;
	
	//Credits
	[SerializeField] private MenuController creditsMenu;
	
	//Options
	[SerializeField] private OptionsMenuController optionsMenu;
	
	//Level Complete
	[SerializeField] private LevelCompleteMenuController levelCompleteMenu;
	
	//Common
	[SerializeField] private Texture2D bearOff;
	[SerializeField] private Texture2D bearOn;
	
	/// <summary>
	/// Starts as Home to match Start, which activates only the home menu.
	/// </summary>
	private MenuState currentState = MenuState.Home;
	
	/// <summary>
	/// These are 0-based indices into worlds and its levelContainers. The world index also decides
	/// which level menu TransitionState uses.
	/// </summary>
	private int currentWorld;
	private int currentLevel;
	
	public bool trailerMode = false;
	
	private GameLanguage currentLanguage;
	
	public bool TrailerMode{get{return trailerMode;}}
	
	public static GameManager Instance{get{return instance;}}

	/// <summary>
	/// The setter saves to PlayerPrefs at once, mutes or restores all audio through
	/// AudioListener.volume, and refreshes the options menu label, so optionsMenu must be assigned.
	/// </summary>
	public bool AudioEnabled
	{
		get
		{
			return audioEnabled;
		}
		set
		{
			audioEnabled =  value;
			PlayerPrefs.SetInt(AUDIO_ENABLED, audioEnabled? 1 : 0);
			PlayerPrefs.Save();
			if(audioEnabled)
			{
	
				AudioListener.volume= 1;
			}
			else
			{
				AudioListener.volume= 0;
			}
			
			optionsMenu.UpdateAudioText();
		}
	}
	
	/// <summary>
	/// As with AudioEnabled, the setter saves immediately and updates the options label. It does
	/// not itself change input handling.
	/// </summary>
	public bool OnScreenControls
	{
		get
		{
			return onScreenControls;
		}
		set
		{
			onScreenControls =  value;
			PlayerPrefs.SetInt(SCREEN_CONTROLS, onScreenControls? 1 : 0);
			PlayerPrefs.Save();
			optionsMenu.UpdateScreenText();
		}
	}
	
	/// <summary>
	/// Uses the stored language when it is 0, 1 or 2. Any other stored value, 3 included, or a
	/// missing key falls back to the device language, and only Russian and Chinese differ from
	/// English there. The choice is not written back.
	/// </summary>
	private void LoadLanguage()
	{
		currentLanguage = GameLanguage.English;
		bool found = false;
		if(PlayerPrefs.HasKey(LANGUAGE_KEY))
		{
			int languageInt = PlayerPrefs.GetInt(LANGUAGE_KEY);
			switch(languageInt)
			{
				case 0:
					currentLanguage = GameLanguage.English;
					found = true;
					break;
				case 1:
					currentLanguage = GameLanguage.Russian;
					found = true;
					break;
				case 2:
					currentLanguage = GameLanguage.SimplifiedChinese;
					found = true;
					break;
			}
		}
		
		if(!found)
		{
			switch(Application.systemLanguage)
			{
				case SystemLanguage.Russian:
					currentLanguage = GameLanguage.Russian;
					break;
				case SystemLanguage.Chinese:
					currentLanguage = GameLanguage.SimplifiedChinese;
					break;
				default:
					currentLanguage = GameLanguage.English;
					break;
			}
		}
	}
	
	/// <summary>
	/// A missing key leaves an option on, and only a stored 0 turns it off, so a stored 5 also
	/// reads as on. Unlike the setters, this writes nothing and only applies the volume and labels.
	/// </summary>
	private void LoadOptions()
	{
		onScreenControls = true;
		if(PlayerPrefs.HasKey(SCREEN_CONTROLS))
		{
			int storedOption = PlayerPrefs.GetInt(SCREEN_CONTROLS);
			if(storedOption == 0)
			{
				onScreenControls = false;
			}
		}
		
		audioEnabled = true;
		if(PlayerPrefs.HasKey(AUDIO_ENABLED))
		{
			int storedOption = PlayerPrefs.GetInt(AUDIO_ENABLED);
			if(storedOption == 0)
			{
				audioEnabled = false;
			}
		}
		
		if(audioEnabled)
		{
			AudioListener.volume= 1;
		}
		else
		{
			AudioListener.volume= 0;
		}
		
		optionsMenu.UpdateScreenText();
		optionsMenu.UpdateAudioText();
	}
	
	/// <summary>
	/// Null until the container has found its LevelManager, which can take frames after LoadLevel.
	/// </summary>
	public LevelManager ActiveLevel
	{
		get
		{
			return worlds[currentWorld].levelContainers[currentLevel].LevelManager;
		}
	}

	public int TotalBearCount
	{
		get
		{
			int value = 0;
			// Sums 12 levels of world 0 and 9 of world 1. GetStarCount returns 0 for any index
			// beyond the configured containers, so those indices add nothing. PlayerPrefs is read
			// on every access.
			for(int i = 0; i < 12; i++)
			{
				value+= GetStarCount(0,i);
			}
			for(int i = 0; i < 9; i++)
			{
				value+= GetStarCount(1,i);
			}
			return value;
		}
	}
	
	/// <summary>
	/// Deletes exactly the 21 star keys that TotalBearCount sums, so progress and unlocks reset.
	/// Option, language and version keys stay.
	/// </summary>
	public void ResetData()
	{
		//I'm sorry for this code.
		PlayerPrefs.DeleteKey(GetLevelRewardKey(0,0));
		PlayerPrefs.DeleteKey(GetLevelRewardKey(0,1));
		PlayerPrefs.DeleteKey(GetLevelRewardKey(0,2));
		PlayerPrefs.DeleteKey(GetLevelRewardKey(0,3));
		PlayerPrefs.DeleteKey(GetLevelRewardKey(0,4));
		PlayerPrefs.DeleteKey(GetLevelRewardKey(0,5));
		PlayerPrefs.DeleteKey(GetLevelRewardKey(0,6));
		PlayerPrefs.DeleteKey(GetLevelRewardKey(0,7));
		PlayerPrefs.DeleteKey(GetLevelRewardKey(0,8));
		PlayerPrefs.DeleteKey(GetLevelRewardKey(0,9));
		PlayerPrefs.DeleteKey(GetLevelRewardKey(0,10));
		PlayerPrefs.DeleteKey(GetLevelRewardKey(0,11));
		PlayerPrefs.DeleteKey(GetLevelRewardKey(1,0));
		PlayerPrefs.DeleteKey(GetLevelRewardKey(1,1));
		PlayerPrefs.DeleteKey(GetLevelRewardKey(1,2));
		PlayerPrefs.DeleteKey(GetLevelRewardKey(1,3));
		PlayerPrefs.DeleteKey(GetLevelRewardKey(1,4));
		PlayerPrefs.DeleteKey(GetLevelRewardKey(1,5));
		PlayerPrefs.DeleteKey(GetLevelRewardKey(1,6));
		PlayerPrefs.DeleteKey(GetLevelRewardKey(1,7));
		PlayerPrefs.DeleteKey(GetLevelRewardKey(1,8));
		PlayerPrefs.Save();
	}
	
	public Texture2D BearOn{get{return bearOn;}}
	public Texture2D BearOff{get{return bearOff;}}
	
	public int CurrentLevel{get{return currentLevel;}}
	public int CurrentWorld{get{return currentWorld;}}
	
	/// <summary>
	/// Set by KillPlayer and cleared by LoadLevel and NextWorld, it lets the death sound play only
	/// once per attempt.
	/// </summary>
	private bool playerIsDead = false;
	
	public bool PlayerIsDead{get{return playerIsDead;}}
	
	/// <summary>
	/// Returns 0 for out-of-range indices, the same as a level with no lock.
	/// </summary>
	public int GetBearLockCount(int world, int level)
	{
		if(world > -1 && world < worlds.Length)
		{
			if(level > -1 && level < worlds[world].levelContainers.Length)
			{
				return worlds[world].levelContainers[level].BearLockCount;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// With debugMode on, every index counts as unlocked, even out-of-range ones. Otherwise world 0
	/// level 0 is free, and each other level needs TotalBearCount of at least its lock count: with
	/// lock 5, 4 earned stars keep it locked and 5 unlock it. Out-of-range indices return false.
	/// </summary>
	public bool IsLevelUnlocked(int world, int level)
	{
		if(debugMode)
		{
			return true;
		}
		if(world == 0 && level == 0)
		{
			//First Level Always Unlocked
			return true;
		}
		if(world > -1 && world < worlds.Length)
		{
			if(level > -1 && level < worlds[world].levelContainers.Length)
			{
				int bearLock = worlds[world].levelContainers[level].BearLockCount;
				if(TotalBearCount >= bearLock)
				{
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Returns the best star count saved for a level, or 0 when the indices fall outside the
	/// configured worlds or nothing was saved.
	/// </summary>
	public int GetStarCount(int world, int level)
	{
		if(world > -1 && world < worlds.Length)
		{
			if(level > -1 && level < worlds[world].levelContainers.Length)
			{
				string key = GetLevelRewardKey(world,level);
				if(PlayerPrefs.HasKey(key))
				{
					return PlayerPrefs.GetInt(key);
				}
			}
		}
		
		return 0;
	}
	
	private void SetStarCount(int world, int level, int stars)
	{
		if(world > -1 && world < worlds.Length)
		{
			if(level > -1 && level < worlds[world].levelContainers.Length)
			{
				int cachedStars = GetStarCount(world,level);
				// Keeps only the best result: if 2 is stored, a new 1 writes nothing, while a new
				// 3 overwrites it and saves.
				if(stars > cachedStars)
				{
					PlayerPrefs.SetInt(GetLevelRewardKey(world,level),stars);
					PlayerPrefs.Save();
				}
				
			}
		}
	}
	
	private string GetLevelRewardKey(int world, int level)
	{
		// World 0, level 3 gives W:0_L:3_Stars. The star reads, ResetData and the migration all
		// use these keys.
		return "W:" + world + "_L:" + level + "_Stars";
	}
	
	public MenuState MenuState{get{return currentState;}}
	
	/// <summary>
	/// Acts only from WorldSelect, and the chosen index then selects levelMenu1 or levelMenu2 in
	/// TransitionState.
	/// </summary>
	public void SetWorld(int idx)
	{
		if(currentState == MenuState.WorldSelect)
		{
			if(idx > -1 && idx < worlds.Length)
			{
				currentWorld = idx;
				StartCoroutine(TransitionState(MenuState.LevelSelect));
			}
		}
	}
	
	/// <summary>
	/// Requires LevelSelect, valid indices and an unlocked level. The level load is issued before
	/// the transition to Game.
	/// </summary>
	public void SetLevel(int world, int level)
	{
		if(currentState == MenuState.LevelSelect)
		{
			if(world > -1 && world < worlds.Length)
			{
				if(level > -1 && level < worlds[world].levelContainers.Length)
				{
					if(IsLevelUnlocked(world,level))
					{
						LoadLevel(world,level);
						StartCoroutine(TransitionState(MenuState.Game));
					}
				}
			}
		}
	}
	
	public void Options()
	{
		if(currentState == MenuState.Home)
		{
			StartCoroutine(TransitionState(MenuState.Options));
		}
	}
	
	/// <summary>
	/// Accepted only in Game or Pause. The transition sets the state to Dead within this call, so a
	/// second call fails the state check. Each accepted call notifies the level and logs the death
	/// name.
	/// </summary>
	public void KillPlayer(string deathName)
	{
		if(currentState == MenuState.Game || currentState == MenuState.Pause)
		{
			if(!playerIsDead)
			{
				Debug.Log("dead!");
				SoundEffects.Instance.PlayDeath();
			}
			playerIsDead = true;
			
			worlds[currentWorld].levelContainers[currentLevel].SendOnPlayerDeath();
			Analytics.LogEventPage(AnalyticsLevelName, SystemInfo.deviceModel, "Death", deathName, 1);
			StartCoroutine(TransitionState(MenuState.Dead));
		}
	}
	
	/// <summary>
	/// Reloading the same indices restarts the level through the container's BeginLevel path when
	/// its scene is already loaded.
	/// </summary>
	public void ReloadLevel()
	{
		if(currentState == MenuState.Dead || currentState == MenuState.Pause)
		{
			LoadLevel(currentWorld,currentLevel);
			StartCoroutine(TransitionState(MenuState.Game));
		}
	}
	
	public void Pause()
	{
		if(currentState == MenuState.Game)
		{
			StartCoroutine(TransitionState(MenuState.Pause));
		}
	}
	
	public void Unpause()
	{
		if(currentState == MenuState.Pause)
		{
			StartCoroutine(TransitionState(MenuState.Game));
		}
		
	}
	
	public void MainMenu()
	{
		if(currentState == MenuState.WorldSelect || currentState == MenuState.Options || currentState == MenuState.Credits)
		{
			StartCoroutine(TransitionState(MenuState.Home));
		}
	}
	
	public void WorldSelect()
	{
		if(currentState == MenuState.Home || currentState == MenuState.LevelSelect)
		{
			StartCoroutine(TransitionState(MenuState.WorldSelect));
		}
	}
	
	/// <summary>
	/// Reachable from Home, Pause, Dead and LevelComplete. NextLevel and NextWorld also call it
	/// when the next level is locked.
	/// </summary>
	public void LevelSelect()
	{
		if(currentState == MenuState.Home || currentState == MenuState.Pause || currentState == MenuState.Dead || currentState == MenuState.LevelComplete)
		{
			StartCoroutine(TransitionState(MenuState.LevelSelect));
		}
	}
	
	/// <summary>
	/// There is no state check here. The transition runs up to its first yield inside
	/// StartCoroutine, so the state is already Game when LoadLevel is called.
	/// </summary>
	public void Restart()
	{
		StartCoroutine(TransitionState(MenuState.Game));
		LoadLevel(currentWorld,currentLevel);
	}
	
	/// <summary>
	/// Entry point for menus that forwards to NextLevel.
	/// </summary>
	public void Next()
	{
		NextLevel();
	}
	
	/// <summary>
	/// Logs an analytics page event, then opens an external web page with Application.OpenURL.
	/// </summary>
	public void Raldatec()
	{
		Analytics.LogEventPage("/Nightmare/", SystemInfo.deviceModel,"URL","studio.example/games",1);
		Application.OpenURL("http://www.studio.example/games");
	}

	/// <summary>
	/// Follows the same log-then-open pattern as Raldatec, with a different page.
	/// </summary>
	public void BRITEREX()
	{
		Analytics.LogEventPage("/Nightmare/", SystemInfo.deviceModel,"URL","http://www.charity.example/",1);
		Application.OpenURL("http://www.charity.example/");
	}
	
	/// <summary>
	/// Appends the caller's page name to the current level's analytics path, so the log records
	/// where the link was used.
	/// </summary>
	public void Learn(string page)
	{
		Analytics.LogEventPage(AnalyticsLevelName + page, SystemInfo.deviceModel, "URL", "http://www.charity.example/Nightmare",1);
		Application.OpenURL("http://www.charity.example/Nightmare");
	}
	
	/// <summary>
	/// Logs and opens the page the same way as Learn.
	/// </summary>
	public void Donate(string page)
	{
		Analytics.LogEventPage(AnalyticsLevelName + page, SystemInfo.deviceModel, "URL", "http://www.charity.example/Nightmare",1);
		Application.OpenURL("http://www.charity.example/Nightmare");
	}
	
	/// <summary>
	/// Updates the current indices and clears the death flag before asking the container to load.
	/// The container loads the scene additively the first time and only restarts its LevelManager
	/// on later calls.
	/// </summary>
	private void LoadLevel(int world, int level)
	{
		if(world > -1 && world < worlds.Length)
		{
			if(level > -1 && level < worlds[currentWorld].levelContainers.Length)
			{
				currentWorld = world;
				currentLevel = level;
				playerIsDead = false;
				worlds[currentWorld].levelContainers[currentLevel].LoadLevel();
			}
		}
	}
	
	private string AnalyticsLevelName
	{
		get
		{
			// Numbers are 1-based, so world 0, level 3 becomes World_1/Level_4 after the fixed
			// prefix.
			return "/Nightmare/World_" + (currentWorld+1) + "/Level_" + (currentLevel + 1);
		}
	}
	
	private void NextLevel()
	{
		// Past the end of the current world's containers it moves on to NextWorld. If the next
		// level is locked, it goes to level select instead.
		if(currentLevel+1 < worlds[currentWorld].levelContainers.Length)
		{
			if(IsLevelUnlocked(currentWorld,currentLevel+1))
			{
				StartCoroutine(TransitionState(MenuState.Game));
				LoadLevel(currentWorld,currentLevel+1);
			}
			else
			{
				Debug.Log("next");
				LevelSelect();
			}
		}
		else
		{
			NextWorld();
		}
	}
	
	private void NextWorld()
	{
		// After the last world it returns Home. Otherwise level 0 of the next world plays if it is
		// unlocked, and the indices are set before LoadLevel loads it.
		if(currentWorld+1 < worlds.Length)
		{
			if(IsLevelUnlocked(currentWorld+1,0))
			{

				StartCoroutine(TransitionState(MenuState.Game));
				currentWorld++;
				currentLevel = 0;
				playerIsDead = false;
				LoadLevel(currentWorld,currentLevel);
			}
			else
			{
				LevelSelect();
			}
		}
		else
		{
			StartCoroutine(TransitionState(MenuState.Home));
		}
	}
	
	private void LateUpdate()
	{
		// Uses realtimeSinceStartup, so these shader inputs keep moving while timeScale is 0 in
		// menus. Each component stays within -1 to 1.
		Vector4 noise = new Vector4(
			Mathf.Sin(4.7f*Time.realtimeSinceStartup),
			Mathf.Cos(4.7f*Time.realtimeSinceStartup),
			Mathf.Sin(3.561f*Time.realtimeSinceStartup),
			Mathf.Cos(3.561f*Time.realtimeSinceStartup)
		);
		Shader.SetGlobalVector("_RealTime",noise);
		// _Timer runs from 0 to just under 16π and wraps every 16 seconds, so at 20 s it is 4π.
		Shader.SetGlobalFloat("_Timer",Mathf.PI*(Time.realtimeSinceStartup%16f));

		
		// While playing, this polls each frame until the additively loaded level is found, then
		// checks for completion. LevelComplete leaves the Game state during the same call, so it
		// fires only once.
		if(currentState == MenuState.Game)
		{
			if(worlds[currentWorld].levelContainers[currentLevel].IsLevelLoaded)
			{
				if(worlds[currentWorld].levelContainers[currentLevel].LevelComplete)
				{
					LevelComplete();
				}
			}
			else
			{
				worlds[currentWorld].levelContainers[currentLevel].FindLevel();
			}
		}
		// Each frame, every container is asked to destroy its instance if that instance is
		// inactive, so a deactivated level object is removed on the next LateUpdate.
		for(int i = 0; i < worlds.Length; i++)
		{
			for(int j = 0; j < worlds[i].levelContainers.Length; j++)
			{
				worlds[i].levelContainers[j].UnloadLevel();
			}
		}
		
	}

	private void OnApplicationPause(bool pauseStatus)
	{
	}

	
	private void LevelCompleteAnalytics(string levelName, int bearCount, int seconds)
	{
		Analytics.LogPage(levelName, bearCount, seconds);
	}
	
	/// <summary>
	/// Saves the star count as a best result and logs elapsed real seconds truncated, so 83.7
	/// becomes 83. It then tells the level it finished and picks the next screen. Index 11 in world
	/// 0 and index 8 in world 1, the last ones TotalBearCount counts, play a movie first.
	/// </summary>
	private void LevelComplete()
	{
		//Determine Bear Achievements
		int bearCount = worlds[currentWorld].levelContainers[currentLevel].BearCount;
		SetStarCount(currentWorld,currentLevel, bearCount);
		float elapsedTime = Time.realtimeSinceStartup - worlds[currentWorld].levelContainers[currentLevel].LevelStartTime;
		LevelCompleteAnalytics(AnalyticsLevelName,bearCount,(int)elapsedTime);
		worlds[currentWorld].levelContainers[currentLevel].SendOnLevelComplete();
		if(currentWorld == 1 && currentLevel == 8)
		{
			StartCoroutine(Finale());
		}
		else if(currentWorld == 0 && currentLevel == 11)
		{
			StartCoroutine(Middle());
		}
		else
		{
			StartCoroutine(TransitionState(MenuState.LevelComplete));
		}
	}
	
	/// <summary>
	/// Freezes time and switches to None, which deactivates the current menu without activating
	/// another. It then plays the mid-game movie and continues through Next.
	/// </summary>
	private IEnumerator Middle()
	{
		SetTime(0);
		
		StartCoroutine(TransitionState(MenuState.None));
		
		//wait a few frames for the states to have transitioned on.
		
		yield return 0;
		yield return 0;
		yield return 0;
		
        Handheld.PlayFullScreenMovie("GameMiddle.m4v", Color.black, FullScreenMovieControlMode.Hidden);
		
		//wait a few more frames to give the fullscreen handler a chance to make its own hacky adjustments
		//this is partically a nasty hack to make additional movies playback properly after the first one fails.
		//we're also waiting a few frames to make sure we've resumed normal state (in case the ios delegate doesn't work)
		yield return 0;
		yield return 0;

		Next();
	}
	
	/// <summary>
	/// Same sequence as Middle but with the ending movie, then opens credits that cannot be
	/// skipped.
	/// </summary>
	private IEnumerator Finale()
	{
		SetTime(0);
		
		
		StartCoroutine(TransitionState(MenuState.None));
		
		//wait a few frames for the states to have transitioned on.
		
		yield return 0;
		yield return 0;
		yield return 0;
		
        Handheld.PlayFullScreenMovie("GameEnd.m4v", Color.black, FullScreenMovieControlMode.Hidden);
		
		//wait a few more frames to give the fullscreen handler a chance to make its own hacky adjustments
		//this is partically a nasty hack to make additional movies playback properly after the first one fails.
		//we're also waiting a few frames to make sure we've resumed normal state (in case the ios delegate doesn't work)
		yield return 0;
		yield return 0;

		Credits(false);
	}
	
	/// <summary>
	/// Range-checked, so out-of-range indices do nothing. EndLevel sends the level its completion
	/// message.
	/// </summary>
	private void DeactivateCurrentLevel()
	{
		if(currentWorld > -1 && currentWorld < worlds.Length)
		{
			if(currentLevel > -1 && currentLevel < worlds[currentWorld].levelContainers.Length)
			{
				worlds[currentWorld].levelContainers[currentLevel].EndLevel();
			}
		}
	}
	
	private bool canSkipCredits = false;
	
	public bool CanSkipCredits{get{return canSkipCredits;}}
	
	/// <summary>
	/// canSkip is stored for SkipCredits, which returns Home only when it was true. Finale passes
	/// false.
	/// </summary>
	public void Credits(bool canSkip)
	{
		canSkipCredits = canSkip;
		StartCoroutine(TransitionState(MenuState.Credits));
	}
	
	public void SkipCredits()
	{
		if(canSkipCredits)
		{
			MainMenu();
		}
	}
	
	/// <summary>
	/// Matches SetTime at normal speed, since 1 / 0.016 = 62.5 steps per second.
	/// </summary>
	public static float PhysicsFrameRate{get{return 62.5f;}}
	/// <summary>
	/// The physics step scales with time: timeScale 1 gives 0.016 s, 0.5 gives 0.008 s, and 0 sets
	/// fixedDeltaTime to 0 while frozen.
	/// </summary>
	public void SetTime(float timeScale)
	{
		Time.timeScale = timeScale;
		Time.fixedDeltaTime = 0.016f*timeScale;
	}
	
	private void Awake()
	{
		instance = this;
	}
	
	/// <summary>
	/// A missing key runs the migration, and on a fresh install every HasKey check there is false,
	/// so nothing moves. Writing the version afterwards keeps the migration from running again.
	/// </summary>
	private void LoadVersion()
	{
		if(PlayerPrefs.HasKey(VERSION_KEY))
		{
			int storedVersion = PlayerPrefs.GetInt(VERSION_KEY);
		}
		else
		{
			UpdateTo1_1();
		}
		PlayerPrefs.SetInt(VERSION_KEY,version);
	}
	
	/// <summary>
	/// Works from the highest old index down so each key is read before a later step overwrites it:
	/// old 8 moves to 11 before old 5 is written into 8. Old 5, 2 and 1 are deleted because no
	/// moved level lands on them, and old 0 stays.
	/// </summary>
	private void UpdateTo1_1()
	{
		//Since we're adding a new level to the first world, level 5-11 have different indexes and need a fixup.
		if(PlayerPrefs.HasKey(GetLevelRewardKey(0,8)))
		{
			int cachedStars = PlayerPrefs.GetInt(GetLevelRewardKey(0,8));
			PlayerPrefs.SetInt(GetLevelRewardKey(0,11),cachedStars);
		}
		if(PlayerPrefs.HasKey(GetLevelRewardKey(0,7)))
		{
			int cachedStars = PlayerPrefs.GetInt(GetLevelRewardKey(0,7));
			PlayerPrefs.SetInt(GetLevelRewardKey(0,10),cachedStars);
		}
		if(PlayerPrefs.HasKey(GetLevelRewardKey(0,6)))
		{
			int cachedStars = PlayerPrefs.GetInt(GetLevelRewardKey(0,6));
			PlayerPrefs.SetInt(GetLevelRewardKey(0,9),cachedStars);
		}
		if(PlayerPrefs.HasKey(GetLevelRewardKey(0,5)))
		{
			int cachedStars = PlayerPrefs.GetInt(GetLevelRewardKey(0,5));
			PlayerPrefs.SetInt(GetLevelRewardKey(0,8),cachedStars);
			PlayerPrefs.DeleteKey(GetLevelRewardKey(0,5));
		}
		if(PlayerPrefs.HasKey(GetLevelRewardKey(0,4)))
		{
			int cachedStars = PlayerPrefs.GetInt(GetLevelRewardKey(0,4));
			PlayerPrefs.SetInt(GetLevelRewardKey(0,7),cachedStars);
		}
		if(PlayerPrefs.HasKey(GetLevelRewardKey(0,3)))
		{
			int cachedStars = PlayerPrefs.GetInt(GetLevelRewardKey(0,3));
			PlayerPrefs.SetInt(GetLevelRewardKey(0,6),cachedStars);
		}
		if(PlayerPrefs.HasKey(GetLevelRewardKey(0,2)))
		{
			int cachedStars = PlayerPrefs.GetInt(GetLevelRewardKey(0,2));
			PlayerPrefs.SetInt(GetLevelRewardKey(0,4),cachedStars);
			PlayerPrefs.DeleteKey(GetLevelRewardKey(0,2));
		}
		if(PlayerPrefs.HasKey(GetLevelRewardKey(0,1)))
		{
			int cachedStars = PlayerPrefs.GetInt(GetLevelRewardKey(0,1));
			PlayerPrefs.SetInt(GetLevelRewardKey(0,3),cachedStars);
			PlayerPrefs.DeleteKey(GetLevelRewardKey(0,1));
		}	
	}
	
	/// <summary>
	/// LoadVersion runs before any star reads so that migrated keys are used, and LoadOptions needs
	/// optionsMenu assigned. Only the home menu is activated, with None as its previous state.
	/// </summary>
	void Start()
	{					
		LoadVersion();
		LoadOptions();
		GUIRoot.SetActive(true);
		SetTime(0);
		
		homeMenu.Activate(MenuState.None);
		worldMenu.Kill();
		gameMenu.Kill();
		levelMenu1.Kill();
		levelMenu2.Kill();
		pauseMenu.Kill();
		deathMenu.Kill();
		creditsMenu.Kill();
		optionsMenu.Kill();
		levelCompleteMenu.Kill();
		DeactivateAllLevels();
	}
	
	/// <summary>
	/// Hides each container's instance. Containers without an instance are skipped by Deactivate.
	/// </summary>
	private void DeactivateAllLevels()
	{
		for(int i = 0; i < worlds.Length; i++)
		{
			World thisWorld = worlds[i];
			for(int j = 0; j < thisWorld.levelContainers.Length; j++)
			{
				thisWorld.levelContainers[j].Deactivate();
			}
		}
	}
	
	/// <summary>
	/// Runs both switches and the state change before the first yield, so when started with
	/// StartCoroutine the new state is in place as soon as the call returns. Outgoing menus receive
	/// the target state and incoming menus the previous state. A request for the current state does
	/// nothing.
	/// </summary>
	private IEnumerator TransitionState(MenuState targetState)
	{
		if(currentState != targetState)
		{
			//Deactivate Current State
			//Activate Target State
			switch(currentState)
			{
				case MenuState.Home:
					StartCoroutine(homeMenu.Deactivate(targetState));
					break;
				case MenuState.WorldSelect:
					StartCoroutine(worldMenu.Deactivate(targetState));
					break;
				case MenuState.LevelSelect:
					// Only worlds 0 and 1 have level menus, so for any other world no level menu
					// is deactivated or activated.
					if(currentWorld == 0)
					{	
					StartCoroutine(levelMenu1.Deactivate(targetState));
					}
					if(currentWorld == 1)
					{	
					StartCoroutine(levelMenu2.Deactivate(targetState));
					}
					break;
				case MenuState.Game:
					StartCoroutine(gameMenu.Deactivate(targetState));
					break;
				case MenuState.Pause:
					StartCoroutine(pauseMenu.Deactivate(targetState));
					break;
				case MenuState.Dead:
					StartCoroutine(deathMenu.Deactivate(targetState));
					break;
				case MenuState.Options:
					
					StartCoroutine(optionsMenu.Deactivate(targetState));
					
					break;
				case MenuState.LevelComplete:
					StartCoroutine(levelCompleteMenu.Deactivate(targetState));
					break;
				case MenuState.Credits:
					StartCoroutine(creditsMenu.Deactivate(targetState));
					break;
			}
			
			// Game and Dead leave timeScale unchanged, while every other handled target sets it to
			// 0. None matches no case, so nothing is activated for it.
			switch(targetState)
			{
				case MenuState.Home:
					PlayerControl.Instance.gameObject.SetActive(false);
					DeactivateCurrentLevel();
					homeMenu.Activate(currentState);
					SetTime(0);
					break;
				case MenuState.WorldSelect:
					PlayerControl.Instance.gameObject.SetActive(false);
					worldMenu.Activate(currentState);
					SetTime(0);
					break;
				case MenuState.LevelSelect:
					PlayerControl.Instance.gameObject.SetActive(false);
					DeactivateCurrentLevel();
					if(currentWorld == 0)
					{	
					levelMenu1.Activate(currentState);
					}
					if(currentWorld == 1)
					{
					levelMenu2.Activate(currentState);
					}
					SetTime(0);
					break;
				case MenuState.Game:
					PlayerControl.Instance.gameObject.SetActive(true);					
					gameMenu.Activate(currentState);
					break;
				case MenuState.Pause:
					PlayerControl.Instance.gameObject.SetActive(true);
					pauseMenu.Activate(currentState);
					SetTime(0);
					break;
				case MenuState.Dead:
					PlayerControl.Instance.gameObject.SetActive(true);
					deathMenu.Activate(currentState);
					break;
				case MenuState.Options:
					PlayerControl.Instance.gameObject.SetActive(false);
					optionsMenu.Activate(currentState);
					SetTime(0);
					break;
				case MenuState.LevelComplete:
					PlayerControl.Instance.gameObject.SetActive(false);
					levelCompleteMenu.Activate(currentState);
					SetTime(0);
					break;
				case MenuState.Credits:
					PlayerControl.Instance.gameObject.SetActive(false);
					creditsMenu.Activate(currentState);
					SetTime(0);
					break;
			}
			currentState = targetState;
		}
		yield return 0;
	}
}
