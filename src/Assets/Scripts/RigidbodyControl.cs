/*
 * Base for physics-driven bodies: holds the transform and rigidbody references, a settable gravity
 * direction with fixed strength, and empty overridable physics callbacks. The squishy colliders
 * push bodies through Repel.
 */
using UnityEngine;

public class RigidbodyControl : MonoBehaviour
{
    #region Constants

    public const float gravityStrength = 4f;

    #endregion

    #region Variables

    [SerializeField] protected new Transform transform;
    [SerializeField] protected new Rigidbody rigidbody;
    /// <summary>
    /// Defaults to straight down; PlayerControl applies its own gravity along this direction.
    /// </summary>
    private Vector3 gravityDirection = new Vector3(0f, -1f, 0f);

    #endregion

    #region Accessors

    public Vector3 Velocity
    {
        get { return rigidbody.velocity; }
    }
    public Vector3 Position
    {
        get { return transform.position; }
    }
    public Vector3 Gravity
    {
        // Full gravity vector, for example (0, -4, 0) with the default direction.
        get { return gravityDirection * gravityStrength; }
    }
    public Vector3 GravityDirection
    {
        get { return gravityDirection; }
        set { gravityDirection = value; }
    }

    #endregion

    #region Physics

    protected virtual void FixedUpdate()
    {
    }

    protected virtual void OnCollisionEnter(Collision col)
    {

    }

    protected virtual void OnCollisionExit(Collision col)
    {

    }

    protected virtual void OnCollisionStay(Collision col)
    {

    }

    /// <summary>
    /// Called from the squishy colliders' OnTriggerStay with a push each contact step.
    /// </summary>
    public void Repel(Vector3 repulsionVector)
    {
        rigidbody.AddForce(repulsionVector*Time.deltaTime*GameManager.PhysicsFrameRate);
    }

    #endregion
}
