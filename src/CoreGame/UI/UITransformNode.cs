/*
 * Places a UI element in a tree of nodes: position, scale, size and transparency are local, and
 * world values are built up through the nearest ancestor nodes, skipping transforms without one.
 * Scale and transparency multiply down the chain, and position offsets the parent's world position
 * by the local position times the parent's world scale. Contains hit-tests an axis-aligned box in
 * UI points.
 */
using UnityEngine;

public class UITransformNode : MonoBehaviour
{
    [SerializeField]
    private Vector2 position;
    [SerializeField]
    private float scale = 1.0f;
    [SerializeField]
    private Vector2 size;
    [SerializeField]
    private float transparency = 1.0f;

    // centre in UI points, relative to the parent node's centre (y down)
    public Vector2 Position
    {
        get { return position; }
        set { position = value; }
    }

    public float Scale
    {
        get { return scale; }
        set { scale = value; }
    }

    public float Transparency
    {
        get { return transparency; }
        set { transparency = value; }
    }

    // nearest node on a parent transform, or null
    public UITransformNode Parent
    {
        get
        {
            // Starts at the parent, so a node is never its own parent.
            Transform t = transform.parent;
            while (t != null)
            {
                UITransformNode node = t.GetComponent<UITransformNode>();
                if (node != null)
                {
                    return node;
                }
                t = t.parent;
            }
            return null;
        }
    }

    public float WorldScale
    {
        get
        {
            UITransformNode parent = Parent;
            // Recomputed on every access by walking the ancestors, so the cost grows with depth.
            return parent == null ? scale : scale * parent.WorldScale;
        }
    }

    public Vector2 WorldSize
    {
        get { return size * WorldScale; }
    }

    // centre on the screen in UI points (y down from the top)
    public Vector2 WorldPosition
    {
        get
        {
            UITransformNode parent = Parent;
            // A parent at (100, 50) with world scale 2 puts a child positioned at (10, 0) at (120,
            // 50).
            return parent == null ? position : parent.WorldPosition + position * parent.WorldScale;
        }
    }

    // what shows: own transparency times the parent nodes'
    public float WorldTransparency
    {
        get
        {
            UITransformNode parent = Parent;
            return parent == null ? transparency : transparency * parent.WorldTransparency;
        }
    }

    public bool Contains(Vector2 uiPoint)
    {
        Vector2 centre = WorldPosition;
        Vector2 half = 0.5f * WorldSize;

        // Abs keeps a box usable under a negative size or scale; points on the edge count as
        // inside.
        return Mathf.Abs(uiPoint.x - centre.x) <= Mathf.Abs(half.x) &&
               Mathf.Abs(uiPoint.y - centre.y) <= Mathf.Abs(half.y);
    }
}
