/*
 * Moves a mosquito enemy with rigidbody forces. While patrolling, it advances a parameter along a
 * MosquitoTrack and pushes toward that track point. When the player is in front, within the
 * track's chase distance and not in a mosquito net, it switches to pursuing the player. It falls
 * back to patrol once it strays too far from the track or the player. A trigger overlap while the
 * animator's Deadly value is raised kills the player, and OnLevelBegan restores the starting
 * position and track state.
 */
using UnityEngine;

public class MosquitoControl : RigidbodyControl, IGameplayBehaviour 
{
		private const float pursuitForce = 6f;
		private const float initialTrackVelocity = 3f;
		private const float turnTime = 0.5f;
		
		public float patrolForce = 4f;
		
		[SerializeField]
		private MosquitoTrack mosquitoTrack;
		
		private Vector2 facingDirection = new Vector2(1f, 0f);
		
		[SerializeField]
		private Animator mosquitoAnimator;
		
		[SerializeField]
		private Transform attachPoint;
		
		[SerializeField]
		private ParticleSystem elec1;
		
		[SerializeField]
		private float initialTrackPosition;
		
		private float trackPosition;
		
		private float trackVelocity = initialTrackVelocity;
		
		private float force;
		
		[SerializeField]
		private bool pingPong = true;
		
		private MosquitoMode mode;
		
		private Vector2 targetPosition;
		
		private Vector2 currentPosition;
		
		private Vector3 initialPosition;
		
		private float turnTimer = 0f;

		/// <summary>
		/// Appended to the death cause string passed to KillPlayer.
		/// </summary>
		public int deathIDX = -1;

		public bool stunned = false;

		private float targetAngle = 0f;

		private float currentAngle = 0f;

		private float angleSpeed = 0f;
		
		void Awake() 
		{
				trackPosition = Mathf.Clamp01(trackPosition);
				// Drag damps the steady steering push so the body settles at a bounded speed.
				rigidbody.drag = 2f;
				// Captured once here; SetInitialValues moves the mosquito back to this point at
				// each level start.
				initialPosition = transform.position;
		}
		
		public void OnLevelComplete ()
		{
		}
		
		public void OnLevelBegan ()
		{
				SetInitialValues();
		}
		
		public void ResetLevel ()
		{
		}
		
		public void OnPlayerDeath ()
		{
		}
		
		public Vector3 AttachPoint {
				get {
						return attachPoint.position;
				}
		}
		
		private void SetInitialValues()
		{
				transform.position = initialPosition;
				rigidbody.velocity = Vector3.zero;
				
				trackVelocity = initialTrackVelocity;
				
				mode = MosquitoMode.Patrol;
				trackPosition = initialTrackPosition;
				// Patrol targets come from the track and are compared with the mosquito's
				// localPosition.
				targetPosition = mosquitoTrack.GetPosition(trackPosition);
				
				stunned = false;
		}
		
		protected override void FixedUpdate ()
		{
				// The sound position is reported on every physics step, whether or not the
				// mosquito is stunned.
				SoundEffects.Instance.SetMosquito(this, transform.position);

				if (!stunned) {
						mosquitoAnimator.SetBool("Stunned", false);
						MosquitoUpdate();
				}
				else {
						mosquitoAnimator.SetBool("Attack", false);
						mosquitoAnimator.SetBool("Stunned", true);
						mosquitoAnimator.SetBool("Engage", false);
				}
		}
		
		private void MosquitoUpdate()
		{
				currentPosition = transform.localPosition;
				
				Vector2 toTarget = this.targetPosition - currentPosition;
				float targetDistance = toTarget.magnitude;
				
				Vector2 playerPosition = PlayerControl.Instance.Position;
				
				Vector2 toPlayer = playerPosition - (Vector2)transform.position;
				
				// Facing follows the side the target is on, but it only flips once the body's x
				// velocity already points that way, so the turn waits for the force to reverse the
				// motion.
				Vector2 currentFacing = new Vector2 (Mathf.Sign (toTarget.x), 0f);

				if (facingDirection != currentFacing) {
						if (Mathf.Sign(rigidbody.velocity.x) == currentFacing.x) {
								facingDirection = currentFacing;
						}
				}
				else {
						turnTimer = 0f;
				}

				// The yaw is 0 or 180 degrees about the up axis, sprung with a smoothing time of
				// 0.25 so the model turns gradually.
				if (facingDirection.x > 0f) {
						targetAngle = 0f;
				}
				else {
						targetAngle = 180f;
				}

				currentAngle = Smoothing.SpringSmooth (currentAngle, targetAngle, ref angleSpeed, .25f, Time.deltaTime);
				transform.rotation = Quaternion.AngleAxis (currentAngle, Vector3.up);
				
				// Positive when the player lies on the side the mosquito faces.
				float dot = Vector2.Dot(facingDirection, toPlayer);
				
				// Cleared every step; pursuit sets it again while the player stays close.
				mosquitoAnimator.SetBool("Attack", false);
				
				// Patrol
				if (mode == MosquitoMode.Patrol) {
						
						mosquitoAnimator.SetBool("Engage", false);
						force = patrolForce;
						
						// The track parameter only advances once the mosquito is within 2 units of
						// its target point, so the target waits for the body to catch up.
						if (targetDistance < 2f) {
								trackPosition += trackVelocity * Time.deltaTime;
								if (pingPong) {
										// Ping-pong reflects any overshoot and reverses direction,
										// so 1.03 becomes 0.97 with negative velocity. The looping
										// branch wraps instead, so -0.1 becomes 0.9.
										if (trackPosition <= 0f) {
												trackPosition = Mathf.Clamp01(-trackPosition);
												trackVelocity = Mathf.Abs(trackVelocity);
										} else if (trackPosition >= 1f) {
												trackPosition = Mathf.Clamp01(2f - trackPosition);
												trackVelocity = -Mathf.Abs(trackVelocity);
										}
								} else {
										trackPosition = ((trackPosition % 1f) + 1f) % 1f;
								}
						}
						
						targetPosition = mosquitoTrack.GetPosition(trackPosition);
						toTarget = this.targetPosition - currentPosition;
						
						// Pursuit starts only when every check passes: the player is in front, not
						// netted and within ChaseDistance, and the mosquito itself is within
						// ChaseDistance of the track.
						if (dot > 0f && !PlayerControl.Instance.InMosquitoNet && toPlayer.magnitude < mosquitoTrack.ChaseDistance) {
								float  distToTrack = mosquitoTrack.GetClosestPoint(currentPosition).distance;
								if (distToTrack < mosquitoTrack.ChaseDistance) {
										mode = MosquitoMode.Pursuit;
								}
						}
				}
				
				// Pursuit
				if (mode == MosquitoMode.Pursuit) {
						
						mosquitoAnimator.SetBool("Engage", true);
						force = pursuitForce;
						// The player's position is converted into the track's local space, the
						// same space as the patrol targets.
						targetPosition = mosquitoTrack.transform.InverseTransformPoint(playerPosition);
						toTarget = this.targetPosition - currentPosition;
						
						// Determine if we've left the track, if so, return to patrol
						ClosestPoint2D closestPoint = mosquitoTrack.GetClosestPoint(currentPosition);
						float distToTrack = closestPoint.distance;
						float distToTarget = toTarget.magnitude; 
						// The exit threshold of ChaseDistance + 2 is wider than the entry test, so
						// the mosquito does not flip modes at the boundary. Patrol resumes from
						// the nearest track parameter.
						if (distToTrack > mosquitoTrack.ChaseDistance + 2f || distToTarget > mosquitoTrack.ChaseDistance + 2f 
						    || PlayerControl.Instance.InMosquitoNet) {
								
								trackPosition = closestPoint.t;
								mode = MosquitoMode.Patrol;
								
						} else if (distToTarget < 1.75f) {
								mosquitoAnimator.SetBool("Attack", true);
						}
				}
				
				// Attack
				if (mode == MosquitoMode.Attack) {
						// Attack is set by OnTriggerStay and lasts one step. That step skips both
						// blocks above, so the push uses the direction computed at the start of
						// this step and the force value from the previous step.
						mode = MosquitoMode.Pursuit;
				}
				
				rigidbody.AddForce(toTarget.normalized * force);
		}
		
		protected void OnTriggerStay (Collider col)
		{
				PlayerControl plc = col.gameObject.GetComponent<PlayerControl>();
				// Contact only counts while the animator's Deadly value exceeds 0.1, and the mode
				// switches to Attack even when the kill checks below fail.
				if (plc != null && mosquitoAnimator.GetFloat("Deadly") > .1f) {
						mode = MosquitoMode.Attack;
						if (!PlayerControl.Instance.InMosquitoNet && col.gameObject.layer == Constants.Layer_Player && !this.stunned) {
								PlayerLogic pl = col.gameObject.GetComponent<PlayerLogic>();
								if (pl != null) {
					mosquitoAnimator.SetBool("Attack", true);
										// The death cause is tagged with deathIDX, and the player
										// keeps a reference to this mosquito.
										pl.KillPlayer("Mosquito-" + deathIDX);
										plc.MosquitoControl = this;
								}
						}
				}
		}
		
		private void Patrol()
		{
		}
		
		private void Approach()
		{
		}
		
		private void ReturnToPatrol()
		{
		}
		
		private void Attack()
		{
		}
		
		void OnDrawGizmos() 
		{
				if (attachPoint == null) {
						// Fills attachPoint from a fixed rig path when none is assigned.
						attachPoint = transform.Find("mosquitoRig/RIG/driveSkeleton_Grp/root_Jnt/neck_Jnt/head_Jnt/snoutl_1_Jnt/snoutl_2_Jnt/snoutl_3_Jnt");
				}	
				// A white sphere marks the starting track point and a magenta sphere marks the
				// current track parameter.
				Vector2 initialTrackPoint = mosquitoTrack.transform.TransformPoint(mosquitoTrack.GetPosition(Mathf.Clamp01(initialTrackPosition)));
				Gizmos.color = new Color(1,1,1, .5f);
				Gizmos.DrawSphere(initialTrackPoint, .5f);
				Vector2 currentTrackPoint = mosquitoTrack.transform.TransformPoint(mosquitoTrack.GetPosition(Mathf.Clamp01(trackPosition)));
				Gizmos.color = new Color (1, 0, 1, .5f);
				Gizmos.DrawSphere(currentTrackPoint, .5f);
		}
}
