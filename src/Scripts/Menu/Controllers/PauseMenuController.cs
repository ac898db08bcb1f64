/*
 * Pause overlay. OnActivate sets the level title and records the real time, Update then winds game
 * time down through GameManager.SetTime, and the tap handlers resume, restart or quit to level
 * select.
 */
using UnityEngine;
using System.Collections;

public class PauseMenuController : MenuController {
	/// <summary>
	/// The on tap.
	/// </summary>
	[SerializeField] private UITapGestureRecognizer onResume, onQuit, onRestart;

	/// <summary>
	/// The level title.
	/// </summary>
	[SerializeField] private UITextNode title;
	
	private float pauseTimer = 0;

	// Use this for initialization
	void Start () {
		onQuit.OnGestureRecognized += GotoLevelSelect;
		onResume.OnGestureRecognized += UnPause;
		onRestart.OnGestureRecognized += Restart;
	}

	protected override IEnumerator OnActivate( MenuState previousState ) {
		if (GameManager.Instance.CurrentWorld == 0) title.Text = "Blood-" + (GameManager.Instance.CurrentLevel + 1);
		else title.Text = "Brain-" + (GameManager.Instance.CurrentLevel + 1);

		transitioning = false;
		
		// Real time is used because it keeps running whatever Unity's time scale is.
		pauseTimer = Time.realtimeSinceStartup;
		yield return 0;
	}
	
	private void Update() {
		if (!transitioning) {
			float elapsed = Time.realtimeSinceStartup - pauseTimer;
			// Time falls from 1 to 0 over 0.25 s: at 0.1 s it is 0.6, and it stays 0 after that.
			float time = Mathf.Clamp01(1-4*elapsed);
			GameManager.Instance.SetTime( time );
		}
	}
	
	private void Restart( int idx ) {
		if (!transitioning) {
			GameManager.Instance.ReloadLevel();
		}
	}
	
	private void GotoLevelSelect( int idx ) {
		if (!transitioning) {
			GameManager.Instance.LevelSelect();
		}
	}

	private void UnPause( int idx ) {
		if (!transitioning)
			GameManager.Instance.Unpause();
	}
}
