/*
 * Shows the level grid for one world. OnActivate waits 0.5 s, refreshes every element from
 * GameManager and then fades the group in against black. Picking an unlocked level fades out and
 * calls SetLevel, while picking a locked one wiggles its lock. The fading flag blocks level and
 * back taps after a level is chosen, until the next activation.
 */
using UnityEngine;
using System.Collections;

public class LevelMenuController : MenuController {
	
	/// <summary>
	/// The which world this page is.
	/// </summary>
	[SerializeField] private int world;

	/// <summary>
	/// The buttons.
	/// </summary>
	[SerializeField] private UILevelElement[] elements;

	/// <summary>
	/// The back.
	/// </summary>
	[SerializeField] private UITapGestureRecognizer back;

	/// <summary>
	/// The bg.
	/// </summary>
	[SerializeField] private GameObject bg;

	/// <summary>
	/// The bear count.
	/// </summary>
	[SerializeField] private UITextNode bearCounter;

	/// <summary>
	/// The group.
	/// </summary>
	[SerializeField] private UITransformNode group;

	/// <summary>
	/// The black.
	/// </summary>
	[SerializeField] private UITextureNode black;

	/// <summary>
	/// Set by FadeOut and cleared only in OnActivate, so only one level can be chosen per visit.
	/// </summary>
	private bool fading = false;

	private void Start () {
		// Every element's button shares the Level handler, and its Id is the same index i used to
		// find it in elements.
		for( int i = 0; i < elements.Length; i++ ) {
			elements[i].button.OnGestureRecognized += Level;
			elements[i].button.Id = i;
		}

		back.OnGestureRecognized += Back;
	}

	protected override IEnumerator OnActivate( MenuState previousState ) {
		black.Transparency = 0;
		group.Transparency = 0;

		float startTime = Time.realtimeSinceStartup;

		// Waits 0.5 s with the group hidden so the previous menu can fade out first.
		while (Time.realtimeSinceStartup - startTime < 0.5f) {
			yield return 0;
		}

		startTime = Time.realtimeSinceStartup;
		black.Transparency = 1;

		bg.SetActive( true );
		// Refreshed on every activation so locks and counts include progress made since the last
		// visit.
		UpdateAll();

		while (Time.realtimeSinceStartup - startTime < 0.5f) {
			float refTime = Time.realtimeSinceStartup - startTime;

			group.Transparency = Mathf.Clamp01(2*refTime);
			// black mirrors the group: at 0.2 s the group is 0.4 and black is 0.6.
			black.Transparency = 1 - group.Transparency;
			yield return 0;
		}

		transitioning = false;
		fading = false;

		group.Transparency = 1;
		black.Transparency = 0;

		yield return 0;
	}

	protected override IEnumerator OnDeactivate( MenuState nextState ) {
		// Only the return to world select is animated here; a chosen level has already faded out
		// through FadeOut.
		if (nextState == MenuState.WorldSelect) {
			float startTime = Time.realtimeSinceStartup;
			
			group.Transparency = 1;
			black.Transparency = 0;
			
			while (Time.realtimeSinceStartup - startTime < 0.5f) {
				float refTime = Time.realtimeSinceStartup - startTime;
				
				group.Transparency = Mathf.Clamp01(1-2*refTime);
				black.Transparency = 1 - group.Transparency;
				yield return 0;
			}
			
			group.Transparency = 0;
			black.Transparency = 1;
			
			gameObject.SetActive( false );
			bg.SetActive( false );
		}

		yield return 0;
	}

	private void UpdateAll() {
		// 63 is the sum of the 36 and 27 maximums used for the world select percentages.
		bearCounter.Text = (GameManager.Instance.TotalBearCount + " / 63");

		for( int i = 0; i < elements.Length; i++ ) {
			// Each element gets its unlock state and bear lock count, then its star count as its
			// bear count.
			elements[i].SetLock( GameManager.Instance.IsLevelUnlocked( world, i ), GameManager.Instance.GetBearLockCount( world, i ) );
			elements[i].SetBearCount( GameManager.Instance.GetStarCount( world, i ) );
		}
	}

	private IEnumerator FadeOut( int idx ) {
		fading = true;

		float startTime = Time.realtimeSinceStartup;
		
		group.Transparency = 1;
		black.Transparency = 0;
		
		while (Time.realtimeSinceStartup - startTime < 0.5f) {
			float refTime = Time.realtimeSinceStartup - startTime;
			
			group.Transparency = Mathf.Clamp01(1-2*refTime);
			black.Transparency = 1 - group.Transparency;
			yield return 0;
		}
		
		group.Transparency = 0;
		black.Transparency = 1;
		
		bg.SetActive( false );
		
		// The level is set only after the screen is fully black and bg is hidden.
		GameManager.Instance.SetLevel( world, idx );
	}

	private void Level( int idx ) {
		if (!fading) {
			// In debugMode locked levels open as well.
			if (!GameManager.Instance.IsLevelUnlocked( world, idx ) && !GameManager.Instance.debugMode) {
				elements[idx].WiggleLock();
			} else {
				StartCoroutine( FadeOut( idx ) );
			}
		}
	}
	
	private void Back( int idx ) {
		if (!fading)
			GameManager.Instance.WorldSelect();
	}
}
