/*
 * Follows the player with a perspective camera placed far back at z -85 with a narrow field of
 * view. During play it sits one unit above the player, offset by spring-smoothed lead terms taken
 * from the player's velocity. Once a mosquito has held the player for a quarter second, the camera
 * eases to a stop. In menu states it snaps to fixed positions, and ResetCamera and SetCamera clear
 * the spring state before snapping so no old motion carries over.
 */
using UnityEngine;

public class PlatformerCamera : MonoBehaviour 
{
		private const float z = -85f;
		
		/// <summary>
		/// Set in Awake, so the last instance to wake is the one returned.
		/// </summary>
		private static PlatformerCamera instance;
		
		public static PlatformerCamera Instance 
		{ 
		get
		{
			return instance;
		}
		}
		
		[SerializeField]
		private PlayerControl target;
		
		private Camera camera;
		
		/// <summary>
		/// Cached in Start, which LateUpdate and the reset methods rely on.
		/// </summary>
		private Transform transform;

		private float xVelocityTarget = 0f;
		
		private float xVelocityCompensation = 0f;
		
		private float yVelocityCompensation = 0f;
		
		private float xAcceleration = 0f;
		
		private float yAcceleration = 0f;

		[SerializeField]
		private Vector2 level1SelectScreenPosition = new Vector2(9f, 2f);
		
		[SerializeField]
		private Vector2 level2SelectScreenPosition = new Vector2(9f, 2f);
		
		
		public Vector3 Position
		{
			get { return transform.position; }
		}
		
		private float mosquitoHitTime = 0f;
				
		private float lastTime = 0f;
		
		void Awake ()
		{
				instance = this;
		}
		
		void Start ()
		{
				transform = GetComponent<Transform>();
				transform.position = new Vector3(0, 0, z);
				camera = GetComponent<Camera>();
				camera.fieldOfView = 5f;
		}
		
		public void ResetCamera()
		{
				xAcceleration = 0f;
				yAcceleration = 0f;
				
				xVelocityTarget = 0f;
				xVelocityCompensation = 0f;
				yVelocityCompensation = 0f;
				
				transform.position = new Vector3(target.Position.x, target.Position.y + 1f, z);
		}

		public void SetCamera(float x, float y)
		{
			xAcceleration = 0f;
			yAcceleration = 0f;
			
			xVelocityTarget = 0f;
			xVelocityCompensation = 0f;
			yVelocityCompensation = 0f;
			
			transform.position = new Vector3(x, y, z);
		}
		
		void LateUpdate ()
		{
				float time = Time.realtimeSinceStartup;
				// Measured in real time, so mosquitoHitTime keeps counting when the time scale is
				// zero; the springs below use Time.deltaTime instead.
				float deltaTime = time - lastTime;
				
				float smoothness = 1f;
				float yVelSmooth = 2f;

				if (GameManager.Instance.MenuState == MenuState.Game || GameManager.Instance.MenuState == MenuState.Pause || GameManager.Instance.MenuState == MenuState.Dead) {
						if (PlayerControl.Instance.Mosquito) {
								mosquitoHitTime += deltaTime;
								// Shorter smoothing times make the camera react faster while the
								// mosquito holds the player.
								smoothness = .1f;
								yVelSmooth = .2f;
						} else {
								mosquitoHitTime = 0;
						}

						// The lead only grows in the direction of travel and holds steady when the
						// player slows. At a dt of 0.02 it closes 4% of the gap to the player's
						// velocity, clamped to ±2, each frame.
						if (target.Velocity.x > .1f) {
								if (target.Velocity.x > xVelocityTarget) {
										xVelocityTarget += Mathf.Clamp01 (2f * Time.deltaTime) * (Mathf.Clamp (target.Velocity.x, 0f, 2f) - xVelocityTarget);
								}
						} else if (target.Velocity.x < -.1f) {
								if (target.Velocity.x < xVelocityTarget) {
										xVelocityTarget += Mathf.Clamp01 (2f * Time.deltaTime) * (Mathf.Clamp (target.Velocity.x, -2f, 0f) - xVelocityTarget);
								}
						}
				
						xVelocityCompensation = Smoothing.SpringSmooth (xVelocityCompensation, Mathf.Clamp (xVelocityTarget, -2f, 2f), ref xAcceleration, smoothness, Time.deltaTime);
						// The vertical lead is clamped to -2..1, which allows more look-ahead
						// downward than upward.
						yVelocityCompensation = Smoothing.SpringSmooth (yVelocityCompensation, Mathf.Clamp (target.Velocity.y, -2f, 1f), ref yAcceleration, yVelSmooth, Time.deltaTime);
						// For the first 0.25 s of a hit the camera stays locked to the player.
						// After that, each frame covers a shrinking fraction of the gap, 1 - 4(t -
						// 0.25): half at 0.375 s and none from 0.5 s, which freezes the view.
						if (mosquitoHitTime < .25f) {
							transform.position = new Vector3 (target.Position.x + xVelocityCompensation, target.Position.y + 1f + yVelocityCompensation, z);
						} else {
							transform.position = transform.position + (Mathf.Clamp01(1.0f - 4.0f*(mosquitoHitTime - .25f))) * 
								((new Vector3 (target.Position.x + xVelocityCompensation, target.Position.y + 1f + yVelocityCompensation, z)) - transform.position);
						}
				} else if (GameManager.Instance.MenuState == MenuState.LevelSelect) {
						// Worlds other than 0 and 1 leave the camera where it is.
						if (GameManager.Instance.CurrentWorld == 0) {
								this.SetCamera(level1SelectScreenPosition.x, level1SelectScreenPosition.y);
						} else if (GameManager.Instance.CurrentWorld == 1) {
								this.SetCamera(level2SelectScreenPosition.x, level2SelectScreenPosition.y);
						}
				} else if (GameManager.Instance.MenuState == MenuState.LevelComplete) {
						
				} else if (GameManager.Instance.MenuState == MenuState.WorldSelect || GameManager.Instance.MenuState == MenuState.Home) {
						this.SetCamera(0f, 0f);
				}
		
				// Stored after the update so the next frame's deltaTime spans a single frame.
				lastTime = Time.realtimeSinceStartup;
		}
}
