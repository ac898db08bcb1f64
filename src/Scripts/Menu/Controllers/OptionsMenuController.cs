/*
 * Runs the options page. Tap recognizers toggle GameManager's on-screen controls and audio
 * settings, count reset taps, go back to the main menu or roll the credits. A reset needs three
 * taps in one visit, because OnActivate sets the count back to zero, and the prompt text changes
 * after each tap. On entry the page waits 0.5 s and then fades the group in; on exit it fades out
 * unless it is heading to credits, where RollCredits has already faded it.
 */
using UnityEngine;
using System.Collections;

public class OptionsMenuController : MenuController {
	/// <summary>
	/// The main option menu.
	/// </summary>
	[SerializeField] private UITransformNode main;
	
	/// <summary>
	/// The on screen controls.
	/// </summary>
	[SerializeField] private UITapGestureRecognizer onScreenControls, audio, resetData, back, credits;

	/// <summary>
	/// The on screen controls text.
	/// </summary>
	[SerializeField] private UITextNode screenControlsText, audioControlsText, resetControlsText, resetText;
	
	/// <summary>
	///  The group transform.
	/// </summary>
	[SerializeField] private UITransformNode group;

	/// <summary>
	/// Number of reset taps in this visit; three or more clear the data.
	/// </summary>
	private int resetTapCount = 0;


	private void Start () {
		onScreenControls.OnGestureRecognized += ToggleScreenControls;
		audio.OnGestureRecognized += ToggleAudio;
		resetData.OnGestureRecognized += ResetData;
		back.OnGestureRecognized += Back;
		credits.OnGestureRecognized += Credits;
	}

	private void ToggleScreenControls( int idx ) {
		// The toggles only flip GameManager settings; the labels are set through UpdateAudioText
		// and UpdateScreenText.
		GameManager.Instance.OnScreenControls = !GameManager.Instance.OnScreenControls;
	}

	private void ToggleAudio( int idx ) {
		GameManager.Instance.AudioEnabled = !GameManager.Instance.AudioEnabled;
	}

	private void Credits( int idx ) {
		StartCoroutine( RollCredits() );
	}

	private IEnumerator RollCredits() {
		float startTime = Time.realtimeSinceStartup;
		
		group.Transparency = 1;
		
		while (Time.realtimeSinceStartup - startTime < 0.5f) {
			float refTime = Time.realtimeSinceStartup - startTime;

			group.Transparency = Mathf.Clamp01(1-2*refTime);

			yield return 0;
		}

		group.Transparency = 0;
		// Credits is called with true once the group has faded to 0.
		GameManager.Instance.Credits(true);
	}

	protected override IEnumerator OnActivate( MenuState previousState ) {
		resetTapCount = 0;
		// Starts at "Tap 3 times".
		resetControlsText.Text = "Tap " + (3-resetTapCount) + " times to reset data";
		resetText.Text = "Reset Save Data?";
		
		float startTime = Time.realtimeSinceStartup;
		
		group.Transparency = 0;
		while (Time.realtimeSinceStartup - startTime < 0.5f) {
			yield return 0;
		}
		
		startTime = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - startTime < 0.5f) {
			float refTime = Time.realtimeSinceStartup - startTime;
			
			group.Transparency = Mathf.Clamp01(2 * refTime);			
			yield return 0;
		}
		
		group.Transparency = 1;
		yield return 0;
	}
	
	protected override IEnumerator OnDeactivate( MenuState nextState ) {
		// Leaving for credits skips the fade because RollCredits has already brought the group to
		// 0.
		if (nextState != MenuState.Credits) {
			float startTime = Time.realtimeSinceStartup;
			
			group.Transparency = 1;
			while (Time.realtimeSinceStartup - startTime < 0.5f) {
				float refTime = Time.realtimeSinceStartup - startTime;

				group.Transparency = Mathf.Clamp01(1-2*refTime);

				yield return 0;
			}
			
			group.Transparency = 0;
		}
		
		// The page is deactivated whatever the next state is.
		gameObject.SetActive( false );
	}

	public void UpdateAudioText() {
		audioControlsText.Text = GameManager.Instance.AudioEnabled ? "Enabled" : "Disabled";
	}

	public void UpdateScreenText() {
		screenControlsText.Text = GameManager.Instance.OnScreenControls ? "Visible" : "Hidden";
	}

	private void ResetData( int idx ) {
		resetTapCount++;
		// The first tap shows the "Really" prompt and "Tap 2 times", the second shows the warning
		// and "Tap 1 times", and the third calls ResetData; every later tap calls it again.
		if (resetTapCount >= 3) {
			GameManager.Instance.ResetData();
			resetText.Text = "Data Successfully Cleared";
			resetControlsText.Text = string.Empty;
		} else {
			if (resetTapCount >= 2)
				resetText.Text = "Reset Save Data? \n WARNING! This cannot be undone!";
			else
				resetText.Text = "Really, Reset Save Data?";

			resetControlsText.Text = "Tap " + (3-resetTapCount) + " times to reset data";
		}
	}

	private void Back( int idx ) {
		GameManager.Instance.MainMenu();
	}
}
