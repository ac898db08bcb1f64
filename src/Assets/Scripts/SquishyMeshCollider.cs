/*
 * Pushes RigidbodyControl bodies out of a spline-shaped trigger along the normal of the nearest
 * spline slice, passes that normal to a player as its ground normal, and cancels most gravity
 * along it. In the editor, OnDrawGizmos keeps the mesh collider's shared mesh matched to the
 * spline mesh.
 */
using UnityEngine;

public class SquishyMeshCollider : MonoBehaviour
{
    #region Variables

    [SerializeField] private Transform transform;

    [SerializeField] private MeshCollider meshCollider;

    [SerializeField] private SplineMesh splineMesh;

    [SerializeField] private float force = 1;

    #endregion

    #region Methods
    
    protected void OnTriggerStay(Collider col)
    {
        RigidbodyControl r = col.gameObject.GetComponent<RigidbodyControl>();
        if (r != null)
        {
            SplineMeshSlice nearestSlice = splineMesh.FindClosestSlice(r.Position);
            Vector3 position = transform.InverseTransformPoint(r.Position);
            Vector3 normal = transform.TransformDirection(nearestSlice.Normal);

            Vector2 vectorToColVertex = nearestSlice.Point - position;
            
            float distanceFromColVertex = vectorToColVertex.magnitude;
            // A positive dot means the slice point lies along the normal from the body, so the
            // body is below the surface and the distance counts as penetration; half the box
            // height accounts for its lower edge.
            float dot = Vector3.Dot(vectorToColVertex, nearestSlice.Normal);

            BoxCollider b = col as BoxCollider;
            float distanceFromSurface = 0f;
            if (dot > 0)
            {
                distanceFromSurface = distanceFromColVertex + 0.5f*b.size.y;
            }
            else
            {
                distanceFromSurface = -distanceFromColVertex + 0.5f*b.size.y;
            }

            // Push ramps from 0 at 0.1 penetration to full at 0.3; for example, 0.2 gives 0.5.
            float p = Mathf.Clamp01(5*distanceFromSurface - .5f);

            PlayerControl playerControl = col.gameObject.GetComponent<PlayerControl>();
            if (playerControl != null)
            {
                playerControl.SetGroundNormal(normal);
            }

            // This is how much gravity points into the surface; subtracting 80 percent of that
            // share cancels most of it, so on flat ground with default gravity it adds 3.2 upward.
            float gravityProjectionFactor = - Vector2.Dot(normal, r.GravityDirection);
            Vector2 force = p * this.force * normal + gravityProjectionFactor*r.Gravity * -0.8f;
            r.Repel(force);
        }
    }

    #endregion

    #region Debug

    private void OnDrawGizmos()
    {
        if (Application.isPlaying == false)
        {
            if (transform == null)
            {
                transform = GetComponent<Transform>();
            }
            if (meshCollider == null)
            {
                meshCollider = GetComponent<MeshCollider>();
            }
            if (splineMesh == null)
            {
                splineMesh = GetComponent<SplineMesh>();
            }
            if (meshCollider.sharedMesh != splineMesh.Mesh)
            {
                meshCollider.sharedMesh = splineMesh.Mesh;
            }
        }
    }

    #endregion

}
