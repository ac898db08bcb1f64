/*
 * Drives the player's blended animations each frame from its measured horizontal speed and the
 * state flags read from PlayerControl, and plays alternating footstep sounds. LateUpdate derives
 * speed from how far the transform moved since the previous frame and cross-fades walk and run by
 * it. It then layers float, paddle, jump, swing and hazard animations on top through
 * AnimationController calls. One-shot jump layers are faded out late in their playback and stopped
 * once they no longer play. Footsteps fire when the lower foot switches sides while grounded with
 * the stick pushed.
 */
using UnityEngine;

public class PlayerAnimation : MonoBehaviour
{
    private Transform transform;

    [SerializeField] private AnimationController animation;
    [SerializeField] private PlayerControl playerControl;
    [SerializeField] private Transform leftFoot;
    [SerializeField] private Transform rightFoot;

    [SerializeField] private AnimationNode IDLE;
    [SerializeField] private AnimationNode WALK;
    [SerializeField] private AnimationNode RUN;
    [SerializeField] private AnimationNode PADDLE;
    [SerializeField] private AnimationNode FLOAT;
    [SerializeField] private AnimationNode JUMP;
    [SerializeField] private AnimationNode DOUBLEJUMP;
    [SerializeField] private AnimationNode FLUTTER;
    [SerializeField] private AnimationNode SWING;
    [SerializeField] private AnimationNode ACID;
    [SerializeField] private AnimationNode ELECTROCUTE;
    [SerializeField] private AnimationNode HANG;
    private Vector2 lastPosition;

    /// <summary>
    /// Records which foot was last found lower, so each footstep sound plays once per swap of the
    /// feet.
    /// </summary>
    private bool leftFootDown = true;

    private void Start()
    {
        transform = GetComponent<Transform>();
        // Only idle, walk and run are registered here; the other nodes go straight to the blend,
        // stop and speed calls below.
        animation.AddAnimation(IDLE);
        animation.AddAnimation(WALK);
        animation.AddAnimation(RUN);
        animation.PlayAnimation(IDLE);
    }

    private void OnEnable()
    {
        animation.PlayAnimation(IDLE);
    }

    private void LateUpdate()
    {
        Vector2 vec = transform.position;
        // diff is the previous position minus the current one; only its x is used, and the
        // absolute value drops its sign.
        Vector2 diff = lastPosition - vec;
        // Frames with zero delta time, such as a paused game, would divide by zero, so they skip
        // all blending and also leave lastPosition untouched.
        if (Time.deltaTime > 0f)
        {
            float speed = Mathf.Abs(diff.x) / Time.deltaTime;
            lastPosition = vec;
            float walkVolume = 1f;
            // Below one third of a unit per second the last argument falls linearly with speed;
            // for example, speed 0.1 gives about 0.3.
            if (speed < 0.3333f)
            {
                walkVolume = Mathf.Clamp01(speed / 0.3333f);
            }
            // The walk-to-run parameter reaches 1 at 1.4 units per second; at 0.7 it is 0.5.
            animation.SyncAnimations(WALK, RUN, Mathf.Clamp01(speed / 1.4f), 1f, walkVolume);

            if (PlayerControl.Instance.Grounded)
            {
                animation.BlendAnimation(FLOAT, 0f, 1.5f);
                animation.BlendAnimation(PADDLE, 0f, 1.5f);
            }
            else
            {
                animation.BlendAnimation(FLOAT, 1f, 0.5f);
                // Paddle weight rises from 0 at speed 0.4 to 2 at speed 1.4 and above, since the
                // clamp caps the difference at 1; at speed 0.9 it is 1. Playback speed follows the
                // same ramp from 0.25 to 2.25.
                float value = 2f*Mathf.Clamp01(speed-0.4f);
                animation.BlendAnimation(PADDLE, value, 1.5f);
                animation.SetPlaybackSpeed(PADDLE, 0.25f + 2f*Mathf.Clamp01(speed - 0.4f));
            }

            if (playerControl.DoubleJump)
            {
                animation.BlendAnimation(FLOAT, 1f, 2f);
                animation.BlendAnimation(DOUBLEJUMP, 1f, 4f);
            }
            else if (playerControl.Jump)
            {
                animation.BlendAnimation(FLOAT, 1f, 2f);
                animation.BlendAnimation(JUMP, 1f, 4f);
            }
            else if (playerControl.FlutterJump)
            {
                animation.BlendAnimation(FLOAT, 1f, 2f);
                animation.BlendAnimation(FLUTTER, 0.7f, 2f);
            }

            // Once a jump clip passes 60 percent of its length (80 percent for flutter), its
            // weight is blended back toward zero.
            if (animation.GetNormalizedTime(JUMP) > 0.6f)
            {
                animation.BlendAnimation(JUMP, 0f, 4f);
            }
            if (animation.GetNormalizedTime(DOUBLEJUMP) > 0.6f)
            {
                animation.BlendAnimation(DOUBLEJUMP, 0f, 4f);
            }
            if (animation.GetNormalizedTime(FLUTTER) > 0.8f)
            {
                animation.BlendAnimation(FLUTTER, 0f, 2f);
            }

            if (!animation.IsPlaying(JUMP))
            {
                animation.StopAnimation(JUMP);
            }
            if (!animation.IsPlaying(DOUBLEJUMP))
            {
                animation.StopAnimation(DOUBLEJUMP);
            }
            if (!animation.IsPlaying(FLUTTER))
            {
                animation.StopAnimation(FLUTTER);
            }

            if (playerControl.Rope)
            {
                animation.BlendAnimation(SWING, 1f, 4f);
                animation.SetPlaybackSpeed(SWING, 0f);
                // swingAngle is 1 when facing 0 degrees and 0 when facing 180.
                float swingAngle = Mathf.Clamp01(1- playerControl.FacingAngle / 180f);

                // The swing clip is frozen and scrubbed by a cosine of game time mapped into 0 to
                // 1, so the pose rocks back and forth; facing shifts the phase by up to 1.2707963
                // radians.
                animation.SetNormalizedTime(SWING, 0.5f*(Mathf.Cos(Time.time+0.15f + swingAngle*1.2707963f)+1f));
            }
            else
            {
                animation.BlendAnimation(SWING, 0f, 4f);
            }
            if (playerControl.Acid)
            {
                animation.BlendAnimation(ACID, 1f, 2f);
            }
            else
            {
                animation.StopAnimation(ACID);
            }
            if (playerControl.Electrocuted)
            {
                animation.BlendAnimation(ELECTROCUTE, 1f, 2f);
                animation.SetPlaybackSpeed(ELECTROCUTE, 1.5f);
            }
            else
            {
                animation.StopAnimation(ELECTROCUTE);
            }
            if (playerControl.Mosquito)
            {
                animation.BlendAnimation(HANG, 1f, 2f);
            }
            else
            {
                animation.StopAnimation(HANG);
            }
        }

        // A footstep plays when the raised foot drops below the other: with the left foot down,
        // the right foot passing lower plays a right step and flips the flag.
        if (PlayerControl.Instance.Grounded && Mathf.Abs(playerControl.MovementInput) > 0.2f)
        {
            if (leftFootDown)
            {
                if (rightFoot.position.y < leftFoot.position.y)
                {
                    leftFootDown = false;
                    SoundEffects.Instance.PlayFootstep(SoundEffects.Foot.Right);
                }
            }
            else if(leftFoot.position.y < rightFoot.position.y)
            {
                leftFootDown = true;
                SoundEffects.Instance.PlayFootstep(SoundEffects.Foot.Left);
            }
        }
    }
}
