/*
 * Makes a sphere trigger act as a springy cell: bodies inside are pushed out radially, at full
 * strength while they move outward and scaled by depth while they move inward, with compress and
 * release sounds marking the change. For a player it also reports the radial normal as ground and
 * moves the CircleMesh squish point to the contact. Overlapping squishy spheres are pushed apart
 * through their Repel. The IGameplayBehaviour callbacks do nothing.
 */
using UnityEngine;

public class SquishySphereCollider : MonoBehaviour, IGameplayBehaviour
{
    #region Variables

    private new Transform transform;
    private Rigidbody rigidbody;
    private SphereCollider sphereCollider;
    /// <summary>
    /// True from a compress sound until the next release sound, so each plays once per change of
    /// direction.
    /// </summary>
    private bool entering;

    [SerializeField] private CircleMesh cm;

    public float force = 200f;

    #endregion

    #region Accessors

    public Vector3 Position
    {
        get { return transform.position; }
    }
    public float Radius
    {
        get { return sphereCollider.radius; }
    }

    #endregion

    #region Methods

    public void OnLevelComplete()
    {
    }

    public void OnLevelBegan()
    {
    }

    public void ResetLevel()
    {
    }

    public void OnPlayerDeath()
    {
    }

    private void Awake()
    {
        transform = GetComponent<Transform>();
        rigidbody = GetComponent<Rigidbody>();
        sphereCollider = GetComponent<SphereCollider>();
    }

    public void Repel(Vector3 repulsionVector)
    {
        if (rigidbody != null)
        {
            rigidbody.AddForce(repulsionVector);
        }
    }

    protected void OnTriggerEnter(Collider col)
    {
    }

    protected void OnTriggerStay(Collider col)
    {
        RigidbodyControl r = col.gameObject.GetComponent<RigidbodyControl>();
        PlayerControl playerControl = col.gameObject.GetComponent<PlayerControl>();
        if (r != null)
        {
            BoxCollider b = col as BoxCollider;
            Vector3 position = r.Position;
            Vector2 vecToCol = position-transform.position;
            Vector2 normal = vecToCol.normalized;
            float dot = Mathf.Abs(Vector2.Dot(normal,Vector2.up));
            // Distance from the centre minus the box's half-extent along the normal, blending half
            // height for a vertical normal and half width for a horizontal one, plus 0.05.
            float distanceFromSurface = (vecToCol.magnitude- (dot*b.size.y*0.5f+(1f-dot)*b.size.x*.5f))+.05f;

            // p is 2 when the distance is at most half the radius and falls to 0 at the full
            // radius; with radius 1 and distance 0.75 it is 1.
            float p = 2 * Mathf.Clamp01(2 * (1 - distanceFromSurface / sphereCollider.radius));

            // d > 0 means the body is moving away from the centre.
            float d = Vector3.Dot(normal, r.Velocity);
            if (d > 0)
            {
                if (entering)
                {
                    entering = false;
                    SoundEffects.Instance.PlayCellRelease(transform.position, sphereCollider.radius, Mathf.Clamp01(p));
                }

                r.Repel(normal * force);
            }
            else
            {
                if (!entering)
                {
                    entering = true;
                    SoundEffects.Instance.PlayCellCompress(transform.position, sphereCollider.radius, Mathf.Clamp01(r.Velocity.magnitude));
                }
                r.Repel(normal * force * p);
            }

            if (playerControl != null)
            {
                playerControl.SetGroundNormal(normal);

                // The squish point sits distanceFromSurface along the normal from the centre.
                position =distanceFromSurface* normal;
                cm.SetSquishPosition(position + transform.position);
            }
        }
        else
        {
            SquishySphereCollider b = col.gameObject.GetComponent<SquishySphereCollider>();
            if (b != null)
            {
                Vector3 position = b.Position;
                Vector2 vecToCol = position - transform.position;
                Vector2 normal = vecToCol.normalized;
                float distanceFromSurface = vecToCol.magnitude - b.Radius;
                
                // Falls off linearly with the other sphere's distance past its own radius,
                // reaching zero one radius of this sphere beyond it.
                float p = Mathf.Clamp01(1 - distanceFromSurface / sphereCollider.radius);
                b.Repel(normal * force * p);
            }
        }
    }

    #endregion
}
