/*
 * Shows the results screen after a level in two steps. The first screen lists the bears saved with
 * matching alive, dead, mosquito and net images and offers quit, restart and next. A first tap on
 * next switches to the second screen, where Update fades those parts out, fades in the Next Level
 * and learn prompts, and springs the camera across the world background. Handlers check
 * firstScreen, screenTimer and the inherited transitioning flag, and each exit fades black in over
 * 0.25 s, hides both world backgrounds and then calls GameManager.
 */
using UnityEngine;
using System.Collections;

public class LevelCompleteMenuController : MenuController {
	/// <summary>
	/// The button taps.
	/// </summary>
	[SerializeField] private UITapGestureRecognizer quit, restart, next, learn;

	/// <summary>
	/// The title.
	/// </summary>
	[SerializeField] private UITextNode title;

	/// <summary>
	/// The bear1 alive.
	/// </summary>
	[SerializeField] private UITextureNode bear1Alive, bear2Alive, bear3Alive;
	
	/// <summary>
	/// The bear1 dead.
	/// </summary>
	[SerializeField] private UITextureNode bear1Dead, bear2Dead, bear3Dead;

	/// <summary>
	/// The mosquitoes.
	/// </summary>
	[SerializeField] private UITextureNode mosquito1, mosquito2, mosquito3;

	/// <summary>
	/// The net.
	/// </summary>
	[SerializeField] private UITextureNode net;

	/// <summary>
	/// The mosquito group.
	/// </summary>
	[SerializeField] private UITransformNode mosquitoGroup;
	
	/// <summary>
	/// The number three for next level
	/// </summary>
	[SerializeField] private UITransformNode three;

	/// <summary>
	/// The button texts.
	/// </summary>
	[SerializeField] private UITextNode nextButton, learnButton, menuButton, restartButton;

	/// <summary>
	/// The net textures.
	/// </summary>
	[SerializeField] private Texture2D[] netTextures;

	/// <summary>
	/// The mosquito textures.
	/// </summary>
	[SerializeField] private Texture2D[] mosquitoTextures;

	/// <summary>
	/// The bear counter.
	/// </summary>
	[SerializeField] private UITextNode bearCount;

	/// <summary>
	/// The black.
	/// </summary>
	[SerializeField] private UITextureNode black;

	/// <summary>
	/// Backgrounds for world 0 and world 1; OnActivate shows the one for the current world.
	/// </summary>
	[SerializeField] private GameObject w1bg, w2bg;

	/// <summary>
	/// Seconds spent on the second screen, summed in Update from real time and reset in OnActivate.
	/// </summary>
	private float screenTimer;

	/// <summary>
	/// True while the results are shown; cleared by the first tap on next.
	/// </summary>
	private bool firstScreen = true;

	/// <summary>
	/// Camera position, spring target and spring velocity that SpringSmooth works on in Update.
	/// </summary>
	private float cameraX, cameraTargetX, cameraXVelocity;

	/// <summary>
	/// Real time of the previous second-screen Update, so each frame adds only the time since the
	/// last one.
	/// </summary>
	private float lastTime;

	// Use this for initialization

	private void Start () {
		quit.OnGestureRecognized += Quit;
		restart.OnGestureRecognized += Restart;
		next.OnGestureRecognized += Next;
		learn.OnGestureRecognized += Learn;
	}
	
	/// <summary>
	/// Quit and restart only work on the first screen.
	/// </summary>
	private void Quit( int idx ) {
		if (!transitioning && firstScreen)
			StartCoroutine( Menu() );			
	}

	private IEnumerator Menu() {
		black.Transparency = 0;
		float start = Time.realtimeSinceStartup;
		
		while ((Time.realtimeSinceStartup - start) < 0.25f) {
			// Black rises at four per second and reaches 1 at 0.25 s; at 0.1 s it is 0.4.
			black.Transparency = 4*(Time.realtimeSinceStartup - start);
			yield return 0;
		}
		
		black.Transparency = 1;
		// Both backgrounds are hidden, so the code does not need to know which one was shown.
		w1bg.SetActive( false );
		w2bg.SetActive( false );
		GameManager.Instance.LevelSelect();
	}
	
	private void Restart( int idx ) {
		if (!transitioning && firstScreen)
			StartCoroutine( RestartLevel() );
	}

	private IEnumerator RestartLevel() {
		black.Transparency = 0;
		float start = Time.realtimeSinceStartup;
		
		while ((Time.realtimeSinceStartup - start) < 0.25f) {
			black.Transparency = 4*(Time.realtimeSinceStartup - start);
			yield return 0;
		}
		
		black.Transparency = 1;
		w1bg.SetActive( false );
		w2bg.SetActive( false );
		GameManager.Instance.Restart();
	}
	
	private void Next( int idx ) {
		// The first tap only moves to the second screen; a later tap starts the next level only
		// after 0.5 s, when the next button begins fading back in.
		if (!transitioning) {
			if (!firstScreen) {
				if (screenTimer > 0.5f)
					StartCoroutine( NextLevel() );
			} else {
				firstScreen = false;
				// Setting lastTime here keeps the first Update delta to the time since this tap.
				lastTime = Time.realtimeSinceStartup;
			}
		}
	}
	
	private IEnumerator NextLevel() {
		black.Transparency = 0;
		float start = Time.realtimeSinceStartup;
		
		while ((Time.realtimeSinceStartup - start) < 0.25f) {
			black.Transparency = 4*(Time.realtimeSinceStartup - start);
			yield return 0;
		}
		
		black.Transparency = 1;
		w1bg.SetActive( false );
		w2bg.SetActive( false );
		GameManager.Instance.Next();
	}
	
	private void Learn( int idx ) {
		// Learn only works on the second screen after 0.25 s, once the first-screen buttons have
		// faded.
		if (!firstScreen && screenTimer > 0.25f) {
			if(!transitioning)
				GameManager.Instance.Learn("/complete");
		}
	}

	private void Update() {
		if (!firstScreen) {
			float delta = Time.realtimeSinceStartup - lastTime;
			screenTimer += delta;
			// The mosquito group is gone after 0.25 s; at 0.1 s it is 0.6.
			mosquitoGroup.Transparency = Mathf.Clamp01(1 - 4*screenTimer);
			if (screenTimer < 0.25f) {
				// The first-screen buttons fade six times as fast and reach 0 at about 0.17 s.
				nextButton.Transparency = Mathf.Clamp01(1 - 6*screenTimer);
				menuButton.Transparency = Mathf.Clamp01(1 - 6*screenTimer);
				restartButton.Transparency = Mathf.Clamp01(1 - 6*screenTimer);
			} else {
				menuButton.Transparency = 0;
				restartButton.Transparency = 0;
				
				// From 0.5 s to 0.75 s the relabelled next button, the learn prompt and three rise
				// from 0 to 1; at 0.6 s they read 0.4, and before 0.5 s the negative value clamps
				// to 0.
				if (screenTimer < 0.75f) {
					nextButton.Text = "Next Level";
					nextButton.Transparency = Mathf.Clamp01(4 * screenTimer - 2);
					learnButton.Transparency = Mathf.Clamp01(4 * screenTimer - 2);
					three.Transparency = Mathf.Clamp01(4 * screenTimer - 2);
				}
				else {
					// After 0.75 s only the learn prompt keeps changing, pulsing around 0.7 with
					// an amplitude of 0.4.
					learnButton.Transparency = 0.7f + 0.4f*Mathf.Cos(3 * screenTimer - 1);
				}
			}
			
			// The camera springs toward the world's target with 0.25 smoothing and uses the same
			// real-time delta as the timer.
			cameraX = Smoothing.SpringSmooth(cameraX, cameraTargetX, ref cameraXVelocity, .25f, delta);
			PlatformerCamera.Instance.SetCamera(cameraX, -0.31f);
			
			lastTime = Time.realtimeSinceStartup;
		}
	}
	
	protected override IEnumerator OnActivate( MenuState previousState ) {
		// For a world other than 0 or 1 no background is shown and cameraTargetX keeps its
		// previous value.
		if (GameManager.Instance.CurrentWorld == 0) {
			w1bg.SetActive(true);
			cameraTargetX = 19.49f;
		} else if (GameManager.Instance.CurrentWorld == 1) {
			w2bg.SetActive(true);
			cameraTargetX = 18.49f;
		}
		
		// The camera starts left of the target and only moves once the second screen begins.
		cameraX = -1.26f;
		PlatformerCamera.Instance.SetCamera(cameraX, -0.31f);
		
		menuButton.Transparency = 1;
		restartButton.Transparency = 1;
		mosquitoGroup.Transparency = 1;

		// Reset on every visit so each one starts on the first screen with the timer at zero.
		firstScreen = true;
		screenTimer = 0;
		
		learnButton.Transparency = 0;
		title.Transparency = 1;
		nextButton.Transparency = 1;
		three.Transparency = 0;

		// Level numbers are shown one-based: CurrentLevel 0 in world 0 reads Blood-1.
		if (GameManager.Instance.CurrentWorld == 0) title.Text = "Blood-" + (GameManager.Instance.CurrentLevel + 1);
		else title.Text = "Brain-" + (GameManager.Instance.CurrentLevel + 1);
		
		// Each saved bear shows its alive image and hides its dead image and a mosquito; the net
		// shows once at least one bear is saved. A count outside 0 to 3 changes none of these
		// nodes.
		switch(GameManager.Instance.ActiveLevel.BearCount) {
		case 0:
			bearCount.Text = "Bears saved:    0/3";
			bear1Alive.Transparency = 0;
			bear2Alive.Transparency = 0;
			bear3Alive.Transparency = 0;
			
			bear1Dead.Transparency = 1;
			bear2Dead.Transparency = 1;
			bear3Dead.Transparency = 1;
			
			mosquito1.Transparency = 1;
			mosquito2.Transparency = 1;
			mosquito3.Transparency = 1;
			
			net.Transparency = 0;
			break;
		case 1:
			bearCount.Text = "Bears saved:    1/3";
			bear1Alive.Transparency = 1;
			bear2Alive.Transparency = 0;
			bear3Alive.Transparency = 0;
			
			bear1Dead.Transparency = 0;
			bear2Dead.Transparency = 1;
			bear3Dead.Transparency = 1;
			
			mosquito1.Transparency = 0;
			mosquito2.Transparency = 1;
			mosquito3.Transparency = 1;
			
			net.Transparency = 1;
			break;
		case 2:
			bearCount.Text = "Bears saved:    2/3";
			bear1Alive.Transparency = 1;
			bear2Alive.Transparency = 1;
			bear3Alive.Transparency = 0;
			
			bear1Dead.Transparency = 0;
			bear2Dead.Transparency = 0;
			bear3Dead.Transparency = 1;
			
			mosquito1.Transparency = 0;
			mosquito2.Transparency = 0;
			mosquito3.Transparency = 1;
			
			net.Transparency = 1;
			break;
		case 3:
			bearCount.Text = "Bears saved:    3/3";
			bear1Alive.Transparency = 1;
			bear2Alive.Transparency = 1;
			bear3Alive.Transparency = 1;
			
			bear1Dead.Transparency = 0;
			bear2Dead.Transparency = 0;
			bear3Dead.Transparency = 0;
			
			mosquito1.Transparency = 0;
			mosquito2.Transparency = 0;
			mosquito3.Transparency = 0;
			
			net.Transparency = 1;
			break;
		}
		
		// The net starts on its first texture; AnimateIn advances it.
		net.Texture = netTextures[0];
		black.Transparency = 1;
		
		float start = Time.realtimeSinceStartup;
		
		while ((Time.realtimeSinceStartup - start) < 0.5f) {
			black.Transparency = 1 - 2*(Time.realtimeSinceStartup - start);
			yield return 0;
		}
		
		black.Transparency = 0;
		
		// transitioning is cleared only inside AnimateIn, so the buttons wait for the 0.5 s fade
		// from black.
		yield return StartCoroutine( AnimateIn( previousState ) );
	}

	protected override IEnumerator OnDeactivate( MenuState nextState ) {
		// Menu, RestartLevel and NextLevel already fade to black and hide both backgrounds before
		// calling GameManager, so this fade runs only for other next states.
		if (nextState != MenuState.LevelSelect && nextState != MenuState.Game) {
			black.Transparency = 0;
			float start = Time.realtimeSinceStartup;
			
			while ((Time.realtimeSinceStartup - start) < 0.25f) {
				black.Transparency = 4*(Time.realtimeSinceStartup - start);
				yield return 0;
			}
			
			black.Transparency = 1;
			w1bg.SetActive( false );
			w2bg.SetActive( false );
		}
		
		gameObject.SetActive( false );
	}

	private IEnumerator AnimateIn( MenuState previousState ) {
		transitioning = false;
		
		float start = Time.realtimeSinceStartup;
		
		// Runs for 5 s at ten frames a second: at 0.35 s the frame is 3. The net holds its last
		// texture once the frames run out.
		while ((Time.realtimeSinceStartup - start) < 5f) {
			float delta = (Time.realtimeSinceStartup - start);

			int frame = (int)(10 * delta);
			
			if (frame < netTextures.Length) {
				net.Texture = netTextures[frame];
			} else {
				net.Texture = netTextures[netTextures.Length-1];
			}
			
			// The mosquitoes loop through the same textures offset by 0, 2 and 5 frames, so they
			// never show the same frame at once.
			mosquito1.Texture = mosquitoTextures[frame%mosquitoTextures.Length];
			mosquito2.Texture = mosquitoTextures[(frame+2)%mosquitoTextures.Length];
			mosquito3.Texture = mosquitoTextures[(frame+5)%mosquitoTextures.Length];
			
			yield return 0;
		}
		
		yield return 0;
	}
}
