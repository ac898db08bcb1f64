/*
 * Base for a rectangular force field that particles sample: a subclass returns a 2D flow vector
 * for a zone-local position, scaled by maxPower, and the zone's size is read from its box
 * collider.
 */
using UnityEngine;

// defines a flow zone for particles
public abstract class FlowZone: MonoBehaviour
{
    [SerializeField]
    protected Transform transform;
    [SerializeField]
    protected BoxCollider boxCollider;

    [SerializeField]
    protected float maxPower;
    [SerializeField]
    protected bool showFlowMap;

	public abstract Vector2 GetFlow(Vector2 localPos);

	public virtual Vector2 MaxFlow() { return Vector2.zero; }

    public float MaxPower { get { return maxPower; } }

    public float Width { get { return boxCollider.size.x; } }
    public float Height { get { return boxCollider.size.y; } }
}
