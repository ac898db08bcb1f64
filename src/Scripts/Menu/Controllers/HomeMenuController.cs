/*
 * Runs the title menu. Start wires the tap recognizers to handlers that forward to GameManager,
 * and the MenuController activate and deactivate hooks run fades that depend on which menu came
 * before or comes after. Each handler drops taps while the inherited transitioning flag is set,
 * and only the entry animation clears it, so buttons respond once this menu has faded in. The
 * black node is faded opposite the rest of the content to cover the screen during changes, and bg
 * is shown on entry and hidden on every exit.
 */
using UnityEngine;
using System.Collections;

public class HomeMenuController : MenuController {
	/// <summary>
	/// The on tap.
	/// </summary>
	[SerializeField] private UITapGestureRecognizer onTap;

	/// <summary>
	/// The options tap.
	/// </summary>
	[SerializeField] private UITapGestureRecognizer optionsTap;
	
	/// <summary>
	/// The logo tap gesture recognizers.
	/// </summary>
	[SerializeField] private UITapGestureRecognizer raldatec, briterex;

	/// <summary>
	/// The title.
	/// </summary>
	[SerializeField] private UITransformNode title;

	/// <summary>
	/// The play.
	/// </summary>
	[SerializeField] private UITransformNode play;

	/// <summary>
	/// The options.
	/// </summary>
	[SerializeField] private UITransformNode options;

	/// <summary>
	/// The black.
	/// </summary>
	[SerializeField] private UITransformNode black;
	
	/// <summary>
	/// The raldatec and briterex logos
	/// </summary>
	[SerializeField] private UITransformNode raldatecLogo, briterexLogo;

	/// <summary>
	/// The bg.
	/// </summary>
	[SerializeField] private GameObject bg;
	// Use this for initialization

	private void Start () {
		// Each handler ignores its int argument; the recognizer only decides which GameManager
		// call is made.
		onTap.OnGestureRecognized += GotoWorldSelect;
		optionsTap.OnGestureRecognized += GotoOptions;
		raldatec.OnGestureRecognized += Raldatec;
		briterex.OnGestureRecognized += BRITEREX;
	}

	private void GotoWorldSelect(int idx) {
		if (!transitioning)
			GameManager.Instance.WorldSelect();
	}

	private void GotoOptions(int idx) {
		if (!transitioning)
			GameManager.Instance.Options();
	}
	
	private void Raldatec(int idx) {
		if (!transitioning)
			GameManager.Instance.Raldatec();
	}
	
	private void BRITEREX(int idx) {
		if (!transitioning)
			GameManager.Instance.BRITEREX();
	}

	protected override IEnumerator OnActivate( MenuState previousState ) {
		yield return StartCoroutine( AnimateIn( previousState ) );
	}
	
	protected override IEnumerator OnDeactivate( MenuState nextState ) {
		yield return StartCoroutine( AnimateOut( nextState ) );
	}

	private IEnumerator AnimateIn( MenuState previousState ) {
		// Returning from one of these three menus first waits 0.35 s with everything at zero,
		// giving the other menu time to fade, before this one fades in.
		if (previousState == MenuState.WorldSelect || previousState == MenuState.Options || previousState == MenuState.Credits) {
			title.Transparency = 0;
			raldatecLogo.Transparency = 0; briterexLogo.Transparency = 0;
			play.Transparency = 0;
			options.Transparency = 0;
			black.Transparency = 0;
			
			float start;
			
			start = Time.realtimeSinceStartup;
			
			while (Time.realtimeSinceStartup - start < 0.35f) {
				yield return 0;
			}
			
			start = Time.realtimeSinceStartup;
			
			// black jumps to 1 and then falls as the content rises, so it covers the frame where
			// bg switches on.
			black.Transparency = 1;
			bg.SetActive( true );
			
			while (Time.realtimeSinceStartup - start < 1.1f) {
				float refTime = Time.realtimeSinceStartup - start;
				// The eased value is doubled and clamped, so the content reaches full value once
				// the ease output reaches 0.5, which can be before the 1.1 s loop ends.
				float val = Mathf.Clamp01(2 * Smoothing.SinusoidalEaseOut( refTime));
				
				black.Transparency = 1 - val;
				title.Transparency = val;
				play.Transparency = val;
				raldatecLogo.Transparency = val;
				briterexLogo.Transparency = val;
				options.Transparency = val;
				
				// Taps are accepted from the frame the content is fully shown, not only after the
				// rest of the loop.
				if (val >= 1) {
					transitioning = false;
				}
				yield return 0;
			}
			
			// Final values are set after the loop because the last frame's value depends on frame
			// timing and may fall short of the end value.
			black.Transparency = 0;
			title.Transparency = 1;
			play.Transparency = 1;
			raldatecLogo.Transparency = 1;
			briterexLogo.Transparency = 1;
			options.Transparency = 1;
			transitioning = false;
		} else {
			// Any other previous state shows all content under a full black layer and only fades
			// the black away.
			title.Transparency = 1;
			play.Transparency = 1;
			options.Transparency = 1;
			raldatecLogo.Transparency = 1;
			briterexLogo.Transparency = 1;
			black.Transparency = 1;
			bg.SetActive( true );
			
			float start = Time.realtimeSinceStartup;
			
			while (Time.realtimeSinceStartup - start < 0.5f) {
				float delta = Time.realtimeSinceStartup - start;
				// Linear fade over 0.5 s: at 0.25 s black is 0.5.
				black.Transparency = 1 - 2 * delta;
				yield return 0;
			}
			
			black.Transparency = 0;
			transitioning = false;
			yield return 0;
		}
	}

	private IEnumerator AnimateOut( MenuState nextState ) {
		// Only these two destinations get the crossfade; for any other next state bg is just
		// switched off.
		if (nextState == MenuState.WorldSelect || nextState == MenuState.Options) {
			black.Transparency = 0;
			
			float start = Time.realtimeSinceStartup;
			
			while (Time.realtimeSinceStartup - start < 0.5f) {
				float delta = Time.realtimeSinceStartup - start;
				// Content falls as black rises: at 0.2 s the content is 0.6 and black is 0.4.
				title.Transparency = 1 - 2 * delta;
				play.Transparency = 1 - 2 * delta;
				options.Transparency = 1 - 2 * delta;
				raldatecLogo.Transparency = 1 - 2 * delta;
				briterexLogo.Transparency = 1 - 2 * delta;
				black.Transparency = 2 * delta;
				yield return 0;
			}
			
			black.Transparency = 1;
			title.Transparency = 0;
			play.Transparency = 0;
			raldatecLogo.Transparency = 0;
			briterexLogo.Transparency = 0;
			options.Transparency = 0;
		}
		bg.SetActive( false );
	}
}
