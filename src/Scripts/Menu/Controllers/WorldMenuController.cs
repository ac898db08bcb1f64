/*
 * Shows the world select page with a completion percentage for each world and the total bear
 * count. On entry it waits 0.5 s, enables worldSelect and then crossfades the group in and bg out;
 * AnimateOut does the reverse and disables worldSelect. Taps are ignored until the entry fade
 * clears the transitioning flag.
 */
using UnityEngine;
using System.Collections;

public class WorldMenuController : MenuController {

	/// <summary>
	/// The overall transform.
	/// </summary>
	[SerializeField] private UITransformNode group;

	/// <summary>
	/// The world1.
	/// </summary>
	[SerializeField] private UITapGestureRecognizer world1, world2;

	/// <summary>
	/// The percent1.
	/// </summary>
	[SerializeField] private UITextNode percent1, percent2;

	/// <summary>
	/// The bear counter.
	/// </summary>
	[SerializeField] private UITextNode bearCounter;

	/// <summary>
	/// The world select.
	/// </summary>
	[SerializeField] private GameObject worldSelect;

	/// <summary>
	/// The bg.
	/// </summary>
	[SerializeField] private UITextureNode bg;

	/// <summary>
	/// The back.
	/// </summary>
	[SerializeField] private UITapGestureRecognizer back;

	// Use this for initialization

	private void Start () {
		// Both worlds share one handler; Ids 0 and 1 are the world indices passed to SetWorld.
		world1.OnGestureRecognized += World;
		world2.OnGestureRecognized += World;
		world1.Id = 0;
		world2.Id = 1;

		back.OnGestureRecognized += Back;
	}

	protected override IEnumerator OnActivate( MenuState previousState ) {
		GetPercent ();
		bg.Transparency = 0;
		bearCounter.Text = GameManager.Instance.TotalBearCount + " / 63";

		float startTime = Time.realtimeSinceStartup;

		group.Transparency = 0;
		while (Time.realtimeSinceStartup - startTime < 0.5f) {
			yield return 0;
		}

		// bg covers the screen at 1 as worldSelect turns on, then fades as the group rises.
		bg.Transparency = 1;
		worldSelect.SetActive( true );

		startTime = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - startTime < 0.5f) {
			float refTime = Time.realtimeSinceStartup - startTime;

			group.Transparency = Mathf.Clamp01(2 * refTime);
			bg.Transparency = 1 - group.Transparency;
			yield return 0;
		}

		transitioning = false;

		group.Transparency = 1;
		bg.Transparency = 0;
	}

	protected override IEnumerator OnDeactivate( MenuState nextState ) {
		yield return StartCoroutine( AnimateOut( nextState ) );
	}

	private IEnumerator AnimateOut( MenuState nextState ) {
		float startTime = Time.realtimeSinceStartup;
		
		group.Transparency = 1;
		while (Time.realtimeSinceStartup - startTime < 0.5f) {
			float refTime = Time.realtimeSinceStartup - startTime;

			group.Transparency = Mathf.Clamp01(1-2*refTime);
			bg.Transparency = 1 - group.Transparency;

			yield return 0;
		}

		group.Transparency = 0;
		bg.Transparency = 1;
		
		// worldSelect is disabled only after the fade, once bg fully covers it.
		worldSelect.SetActive( false );
		yield return 0;
	}

	private void GetPercent() {
		int total = 0;
		// World 0 is counted over 12 levels with a full total of 36, and world 1 over 9 levels
		// with 27.
		for (int i=0; i<12; i++) {
			total += GameManager.Instance.GetStarCount( 0, i );
		}

		if (total == 36) {
			total = 100;

		} else {
			if (total != 0) {
				// Truncates: 20 of 36 gives 55.55, shown as 55%. A full count is set straight to
				// 100, and zero stays 0.
				total = (int)(100 * (total / 36.0f));
			}
		}

		percent1.Text = "complete: " + total + "%";
		
		total = 0;
		for (int i=0; i<9; i++) {
			total += GameManager.Instance.GetStarCount( 1, i );
		}

		if (total == 27) {
			total = 100;
		} else {
			if (total != 0) {
				total = (int)(100 * (total / 27.0f));
			}
		}

		percent2.Text = "complete: " + total + "%";
	}
	
	private void World( int idx ) {
		if (!transitioning)
			GameManager.Instance.SetWorld( idx );
	}

	private void Back( int idx ) {
		if (!transitioning)
			GameManager.Instance.MainMenu();
	}
}
