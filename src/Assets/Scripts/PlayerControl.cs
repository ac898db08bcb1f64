/*
 * Moves the player's rigidbody in the XY plane under a settable gravity direction, handling
 * walking, air control, three kinds of jump, rope swinging and being held by hazards after death.
 * FixedUpdate either runs HandleInput or, when the game reports the player dead, pulls the body
 * toward an attached mosquito or stabber; it then applies gravity and clears the grounded flag.
 * OnTriggerStay runs after the physics step and sets grounded, surface direction, mosquito-net
 * state and rope attachment, so HandleInput acts on contacts from the previous step. Other scripts
 * feed input through SetMotionFromController and SetJump and read state through the accessors.
 */
using UnityEngine;

public class PlayerControl : RigidbodyControl
{
    #region Constants

    /// <summary>
    /// Largest angle in degrees between the player's up and the ground normal for a squishy surface
    /// to count as ground.
    /// </summary>
    const float groundAngle = 45f;
    /// <summary>
    /// Seconds after any jump before a first jump is allowed again, and how long the jumping flag
    /// stays set.
    /// </summary>
    const float jumpTimeout = 0.3f;
    /// <summary>
    /// Seconds after the first jump before a double jump is allowed.
    /// </summary>
    const float doubleJumpTimeout = 0.7f;
    /// <summary>
    /// Seconds after the previous jump before a flutter jump is allowed.
    /// </summary>
    const float flutterJumpTimeout = 0.6f;
    /// <summary>
    /// Seconds on the ground CanJump requires before reporting a first jump as possible.
    /// </summary>
    const float landTimeout = 0.05f;
    /// <summary>
    /// Coyote time: seconds after leaving the ground during which HandleInput still allows a first
    /// jump.
    /// </summary>
    const float JUMP_SLOP = 0.25f;
    /// <summary>
    /// Ground drive multiplier; full input on flat ground gives a force of 4 × 1.375 = 5.5.
    /// </summary>
    const float GROUND_SPEED = 1.375f;
    /// <summary>
    /// Air control multiplier; the air force is 4 × 0.55 = 2.2 regardless of input size.
    /// </summary>
    const float AIR_SPEED = 0.55f;
    /// <summary>
    /// A rope can be grabbed only after this many seconds since the last attach or detach, and
    /// jumped off after half of it.
    /// </summary>
    const float ROPE_TIMEOUT = 1f;

    #endregion

    #region Variables

    /// <summary>
    /// Set in Awake; the last PlayerControl to wake becomes the shared instance.
    /// </summary>
    private static PlayerControl instance;

    protected Vector3 upVector = new Vector3(0, 1, 0);
    /// <summary>
    /// Written by the squishy colliders through SetGroundNormal and compared with transform.up in
    /// OnTriggerStay.
    /// </summary>
    protected Vector3 groundNormal;
    /// <summary>
    /// Tangent along the ground, perpendicular to groundNormal in the XY plane; walking force is
    /// applied along it.
    /// </summary>
    protected Vector3 surfaceDirection;
    
    protected bool grounded;
    /// <summary>
    /// Previous grounded state; on landing it clears any jump press made in the air.
    /// </summary>
    protected bool wasGrounded;
    private float gravityAngle;

    // Particle Systems
    [SerializeField] private ParticleSystem blood;
    [SerializeField] private ParticleSystem bubbles;
    
    // Jumping
    [SerializeField] protected float initialJumpStrength = 3.5f;
    [SerializeField] protected float doubleJumpStrength = 3.5f;
    [SerializeField] protected float flutterJumpStrength = 2f;
    private float jumpTimer;
    private float landTimer;
    private bool jumping;
    /// <summary>
    /// 0 on the ground, 1 after a first jump, 2 after a double jump and 3 after a flutter; the
    /// Jump, DoubleJump and FlutterJump accessors read it.
    /// </summary>
    private int jumpCount;
    /// <summary>
    /// Seconds since last grounded, compared with JUMP_SLOP for the first jump.
    /// </summary>
    private float airTimer;

    //Mosquito
    private bool inMosquitoNet;
    /// <summary>
    /// Set together with inMosquitoNet by each trigger contact and cleared every fixed step, so
    /// inMosquitoNet turns false one step after contact ends.
    /// </summary>
    private bool wasInMosquitoNet;

    // Ropes
    private Rope attachedRope;
    /// <summary>
    /// Seconds since attaching or detaching; it only advances in HandleInput, so it stops while the
    /// player is dead.
    /// </summary>
    private float ropeTimer;

    // Directions
    private bool jumpInput;
    private float movementInput;
    private float facingAngle;
    private float targetFacingAngle;
    /// <summary>
    /// Velocity state carried between calls of Smoothing.SpringSmooth.
    /// </summary>
    private float facingVelocity;

    // Hazards
    private bool acid;

    // Mosquito
    private MosquitoControl attachedMosquito;
    private float mosquitoTimer;

    // Anicore Stabber
    private Transform stabber;
    private float stabberTimer;

    // Electrocution
    private bool electrocuted;

    #endregion

    #region Accessors

    public static PlayerControl Instance
    {
        get { return instance; }
    }

    #endregion

    #region Motion Controls

    public void SetMotionFromController(float horizontal)
    {
        movementInput = horizontal;
    }

    public void SetJump()
    {
        // Stays set until a jump uses it, a rope jump attempt clears it, or landing clears it.
        jumpInput = true;
    }

    #endregion

    #region Accessors

    public bool Grounded
    {
        get { return grounded; }
    }
    public bool Kicking
    {
        get { return jumping; }    
    }
    public bool Rope
    {
        get { return attachedRope != null; }
    }
    public float RopeTime
    {
        // Reads the attached rope, so it is only meaningful while Rope is true.
        get { return attachedRope.Timer; }
    }
    public float RopeTimeDirection
    {
        get { return attachedRope.TimerDerivative; }
    }
    public bool Acid
    {
        get { return acid; }
        set { acid = value; }
    }
    public MosquitoControl MosquitoControl
    {
        // Only the first mosquito sticks and starts the blood effect; later assignments are
        // ignored until Initialize clears it.
        set
        {
            if (attachedMosquito == null)
            {
                attachedMosquito = value;
                blood.Play();
            }
        }
    }
    public Transform Stabber
    {
        // Like the mosquito setter, only the first stabber is kept and starts the blood effect.
        set
        {
            if (stabber == null)
            {
                stabber = value;
                blood.Play();
            }
        }
    }
    public bool Mosquito
    {
        get { return attachedMosquito != null; }
    }
    public bool Electrocuted
    {
        get { return electrocuted; }
        set { electrocuted = value; }
    }
    public float TargetFacingAngle
    {
        get { return targetFacingAngle; }
    }
    public float FacingAngle
    {
        get { return facingAngle; }
    }
    /// <summary>
    /// The three jump flags are true only within jumpTimeout of a jump, since HandleInput clears
    /// jumping after that.
    /// </summary>
    public bool DoubleJump
    {
        get { return jumping && jumpCount == 2; }
    }
    public bool Jump
    {
        get { return jumping && jumpCount == 1; }
    }
    public bool FlutterJump
    {
        get { return jumping && jumpCount > 2; }
    }
    public float MovementInput
    {
        get { return movementInput; }
    }
    public bool InMosquitoNet
    {
        get { return inMosquitoNet; }
    }
    public float GravityAngle
    {
        get { return gravityAngle; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Uses the same conditions HandleInput checks for each jump kind, except that a first jump
    /// here also needs landTimer past landTimeout and gets no JUMP_SLOP grace.
    /// </summary>
    public bool CanJump
    {
        get
        {
            if (jumpCount == 0 && grounded && jumpTimer > jumpTimeout && landTimer > landTimeout)
            {
                return true;
            }
            if (!grounded && jumpCount == 1 && jumpTimer > doubleJumpTimeout)
            {
                return true;
            }
            if (!grounded && jumpCount != 1 && jumpTimer > flutterJumpTimeout)
            {
                return true;
            }
            if (attachedRope && ropeTimer > ROPE_TIMEOUT/2)
            {
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Resets the player at position for a spawn: stops and clears both particle systems, drops
    /// rope, mosquito and stabber, turns physics back on with zero velocity, faces angle 0 and
    /// clears all jump and hazard state.
    /// </summary>
    public void Initialize(Vector3 position)
    {
        blood.Stop();
        blood.Clear();
        bubbles.Stop();
        bubbles.Clear();
        attachedRope = null;
        attachedMosquito = null;
        stabber = null;
        stabberTimer = 0f;
        mosquitoTimer = 0f;
        rigidbody.isKinematic = false;
        transform.position = position;
        rigidbody.MovePosition(position);
        rigidbody.velocity = new Vector3(0f, 0f, 0f);
        rigidbody.angularVelocity = new Vector3(0f, 0f, 0f);
        facingAngle = 0;
        targetFacingAngle = 0;
        facingVelocity = 0;
        transform.rotation = Quaternion.AngleAxis(facingAngle, Vector3.up);
        jumpTimer = 0f;
        landTimer = 0f;
        jumpInput = false;
        jumping = false;
        jumpCount = 0;
        grounded = false;
        wasGrounded = false;
        ropeTimer = 0f;
        electrocuted = false;
        acid = false;
    }

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Ignored once the player is dead; otherwise stops the body and makes it kinematic so
    /// HandleInput can place it on the rope, and restarts ropeTimer so jumping off waits half of
    /// ROPE_TIMEOUT.
    /// </summary>
    private void AttachToRope(Rope r)
    {
        if (!GameManager.Instance.PlayerIsDead)
        {
            rigidbody.velocity = Vector3.zero;
            attachedRope = r;
            rigidbody.isKinematic = true;
            ropeTimer = 0f;
        }
    }

    /// <summary>
    /// Restarts ropeTimer as well, so no rope can be grabbed again until ROPE_TIMEOUT has passed.
    /// </summary>
    private void DetachFromRope()
    {
        attachedRope = null;
        rigidbody.isKinematic = false;
        ropeTimer = 0f;
    }

    #endregion

    #region Update

    protected override void FixedUpdate()
    {
        if (GameManager.Instance.PlayerIsDead)
        {
            if (attachedRope != null)
            {
                DetachFromRope();
            }
            if (Acid)
            {
                rigidbody.drag = 3f;
            }
            if (attachedMosquito)
            {
                // The pull fraction grows with time: at 0.1 s it closes 40 percent of the gap each
                // step, and from 0.25 s on the body snaps to the attach point.
                mosquitoTimer += Time.deltaTime;
                float t = Mathf.Clamp01(4f * mosquitoTimer);
                rigidbody.position += t * (attachedMosquito.AttachPoint - rigidbody.position);
            }
            else if (stabber)
            {
                stabberTimer += Time.deltaTime;
                // The stabber pull reaches full strength after about 0.083 s, while rotation
                // slerps toward the stabber's by deltaTime each step.
                float t = Mathf.Clamp01(12f * stabberTimer);
                rigidbody.position += t * (stabber.position - rigidbody.position);
                rigidbody.rotation = Quaternion.Slerp(rigidbody.rotation, stabber.rotation, Mathf.Clamp01(Time.deltaTime));
            }
        }
        else
        {
            HandleInput();
        }
        
        // Gravity is applied alive or dead, and also while kinematic on a rope, where AddForce has
        // no effect.
        UpdatePhysics();
        // Cleared after use so only a trigger contact during the coming physics step can set it
        // again.
        grounded = false;
        if (!wasInMosquitoNet)
        {
            inMosquitoNet = false;
        }
        wasInMosquitoNet = false;
    }

    private void HandleInput()
    {
        // Cross of +Z with gravity gives the sideways axis for air control; with default gravity
        // (0, -1, 0) it is (1, 0, 0).
        Vector3 sideVector = Vector3.Cross(new Vector3(0f, 0f, 1f), GravityDirection);
        sideVector = sideVector.normalized;

        jumpTimer += Time.deltaTime;
        ropeTimer += Time.deltaTime;

        // Facing
        if (movementInput > 0)
        {
            targetFacingAngle = 0;
        }
        else if (movementInput < 0)
        {
            targetFacingAngle = 180;
        }

        if (facingAngle != targetFacingAngle)
        {
            facingAngle = Smoothing.SpringSmooth(facingAngle, targetFacingAngle, ref facingVelocity, 0.5f, Time.deltaTime);
            transform.rotation = Quaternion.AngleAxis(facingAngle, Vector3.up);
        }
        
        // Put the player on the rope
        if (attachedRope)
        {
            // Eases from the current position to a point 0.25 below the rope over 0.5 s (a reaches
            // 1 at ropeTimer 0.5); x is -0.2 when facing 0 and +0.2 when facing 180, and z ends up
            // 0.
            float a = Mathf.Clamp01(2f * ropeTimer);
            float x = Mathf.Clamp01(facingAngle / 180f) * .4f - .2f;
            rigidbody.position = a * (attachedRope.Position + new Vector2(x, -.25f)) + (1f - a) * (Vector2)rigidbody.position;
        }
        else
        {
            // On ground
            if (grounded)
            {
                // Scales ground drive by how well the tangent lines up with the sideways axis; a
                // 60 degree slope gives 0.5.
                float dot = Mathf.Abs(Vector3.Dot(surfaceDirection, sideVector));
                // Set variable that controls audio of landing
                if (!wasGrounded)
                {
                    wasGrounded = true;
                    jumpInput = false;
                }
                // jumpCount resets only after jumpTimeout, so touching ground just after takeoff
                // does not re-arm the first jump.
                if (jumpTimer > jumpTimeout)
                {
                    jumpCount = 0;
                }
                airTimer = 0;
                landTimer += Time.deltaTime;
                if (movementInput < 0)
                {
                    rigidbody.AddForce(surfaceDirection * GROUND_SPEED * movementInput * dot * 4);
                }
                else if (movementInput > 0)
                {
                    rigidbody.AddForce(surfaceDirection * GROUND_SPEED * movementInput * dot * 4);
                }
            }
            // In the air
            else
            {
                if (wasGrounded)
                {
                    wasGrounded = false;
                }
                
                landTimer = 0;
                airTimer += Time.deltaTime;
                // Air drag; squishy contacts set 3 in OnTriggerStay, so drag switches whenever the
                // player leaves or touches them.
                if (rigidbody.drag != 1.5f)
                {
                    rigidbody.drag = 1.5f;
                }
                if (movementInput < 0)
                {
                    rigidbody.AddForce(-sideVector * AIR_SPEED * 4);
                }
                else if (movementInput > 0)
                {
                    rigidbody.AddForce(sideVector * AIR_SPEED * 4);
                }
            }
        }

        // Jumps
        if (jumpInput)
        {
            // On a rope
            if (attachedRope)
            {
                // The press is used up even when too early, so the player must press again after
                // half of ROPE_TIMEOUT.
                jumpInput = false;
                if (ropeTimer > ROPE_TIMEOUT/2)
                {
                    float ropeStrength = attachedRope.RopeStrength;
                    DetachFromRope();
                    // Launch velocity is set directly: rope strength times 6 sideways plus 1
                    // upward in world space, whatever the gravity direction.
                    rigidbody.velocity = new Vector3(ropeStrength * 6, 1, 0);
                }
            }
            else
            {
                // First Jump
                if (jumpCount == 0 && (grounded || (airTimer < JUMP_SLOP)) && jumpTimer > jumpTimeout)
                {
                    rigidbody.AddForce(-GravityDirection * initialJumpStrength, ForceMode.Impulse);
                    jumpTimer = 0;
                    jumping = true;
                    jumpCount = 1;
                    jumpInput = false;
                    SoundEffects.Instance.PlayJump(rigidbody.position);
                    bubbles.Play();
                }
                // Double Jump
                else if (!grounded && jumpCount == 1 && jumpTimer > doubleJumpTimeout)
                {
                    rigidbody.AddForce(-GravityDirection * doubleJumpStrength, ForceMode.Impulse);
                    jumpTimer = 0;
                    jumping = true;
                    jumpCount = 2;
                    jumpInput = false;
                    SoundEffects.Instance.PlayJumpTwo(rigidbody.position);
                    bubbles.Play();
                }
                // Flutter Jump
                else if (!grounded && jumpCount != 1 && jumpTimer > flutterJumpTimeout)
                {
                    rigidbody.AddForce(-GravityDirection * flutterJumpStrength, ForceMode.Impulse);
                    jumpTimer = 0;
                    jumping = true;
                    jumpCount = 3;
                    jumpInput = false;
                    SoundEffects.Instance.PlayJumpThree(rigidbody.position);
                    bubbles.Play();
                }
            }
        }

        // End a jump after the timer runs out
        if (!(jumping && jumpTimer < jumpTimeout))
        {
            jumping = false;
        }
        
    }

    private void UpdatePhysics()
    {
        // Custom gravity: a force of gravityStrength (4) along GravityDirection every fixed step.
        rigidbody.AddForce(GravityDirection*gravityStrength);
        
    }

    #endregion

	public void SetGroundNormal(Vector2 vec)
	{
		groundNormal = vec;
	}

    protected void OnTriggerStay(Collider other)
    {
        GameObject go = other.gameObject;
        // Flow zone
        if (go.layer == Constants.Layer_Flow)
        {
            FlowZone fz = go.GetComponent<FlowZone>();
            // Flow is sampled in the zone's local space at the player's position.
            Vector2 flowForce = fz.GetFlow(go.transform.InverseTransformPoint(transform.position));
            rigidbody.AddForce(Time.deltaTime*GameManager.PhysicsFrameRate*new Vector3(flowForce.x, flowForce.y, 0));
            // Flow strength is reported to audio as a fraction of the zone's MaxPower.
            SoundEffects.Instance.SetFlowStrength(flowForce.magnitude / fz.MaxPower);
        }
        else if (go.layer == Constants.Layer_SquishyCollider)
        {
            if (rigidbody.drag != 3f)
            {
                rigidbody.drag = 3f;
            }
            // Squishy colliders count as ground up to 100 degrees between up and the latest ground
            // normal, much wider than the 45 degree limit for squishy surfaces.
            if (Vector3.Angle(transform.up, groundNormal) < 100f)
            {
                grounded = true;
                surfaceDirection = Vector3.Cross(groundNormal, new Vector3(0, 0, 1)).normalized;
            }
            
        }
        else if (go.layer == Constants.Layer_SquishySurface)
        {
            if (rigidbody.drag != 3f)
            {
                rigidbody.drag = 3f;
            }
            if (Vector3.Angle(transform.up, groundNormal) < groundAngle)
            {
                grounded = true;
                surfaceDirection = Vector3.Cross(groundNormal, new Vector3(0, 0, 1)).normalized;
            }
        }
        // Mosquito net
        else if (go.layer == Constants.Layer_MosquitoNet)
        {
            inMosquitoNet = true;
            wasInMosquitoNet = true;
        }
        // Rope
        else if (go.layer == Constants.Layer_Rope)
        {
            // Grabs a rope only when none is held and more than ROPE_TIMEOUT has passed since the
            // last attach or detach.
            if (attachedRope == null)
            {
                if (ropeTimer > ROPE_TIMEOUT)
                {
                    Rope r = go.GetComponent<Rope>();
                    AttachToRope(r);
                }
            }
        }
    }
}
