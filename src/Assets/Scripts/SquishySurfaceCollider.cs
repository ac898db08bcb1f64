/*
 * Pushes RigidbodyControl bodies away from a trigger mesh with a fixed force along the normal of
 * the mesh vertex nearest them in the XY plane, and passes that normal to a player as its ground
 * normal. The vertex and normal arrays are copied from the mesh collider's shared mesh by
 * OnDrawGizmos while not playing, so they must be refreshed in the editor before play.
 */
using UnityEngine;

public class SquishySurfaceCollider : MonoBehaviour
{
    #region Variables

    [SerializeField] private Transform transform;

    [SerializeField] private MeshCollider meshCollider;

    [SerializeField] private Vector3[] vertices;

    [SerializeField] private Vector3[] normals;

    [SerializeField] private float force = 1;

    #endregion

    #region Methods
    
    protected void OnTriggerStay(Collider col)
    {
        RigidbodyControl r = col.gameObject.GetComponent<RigidbodyControl>();
        if (r != null)
        {
            // The body's position is taken in local space and the Vector2 conversion drops z, so
            // the nearest-vertex search works in XY.
            Vector2 position = transform.InverseTransformPoint(r.Position);

            int colVertexIndex = 0;
            Vector2 vectorToColVertex = (Vector2)vertices[0] - position;
            float distanceFromColVertex = vectorToColVertex.magnitude;
            // Vertices whose normal has zero z are skipped, but vertex 0 is the starting candidate
            // whatever its normal.
            for (int i = 1; i < vertices.Length; ++i)
            {
                if (normals[i].z != 0)
                {
                    vectorToColVertex = (Vector2)vertices[i] - position;
                    float dist = vectorToColVertex.magnitude;

                    if (dist < distanceFromColVertex)
                    {
                        colVertexIndex = i;
                        distanceFromColVertex = dist;
                    }
                }
            }

            Vector2 colVertex = vertices[colVertexIndex];
            // The local normal is turned into world space, so the push follows the object's
            // rotation.
            Vector3 colNormal = transform.TransformDirection(normals[colVertexIndex]);
            
            Vector2 vecToVertex = colVertex - position;
            float distanceToVertex = (vecToVertex).magnitude;
            Debug.Log(distanceToVertex);

            PlayerControl playerControl = col.gameObject.GetComponent<PlayerControl>();
            if (playerControl != null)
            {
                playerControl.SetGroundNormal(colNormal);
            }

            r.Repel(force*colNormal);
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
            vertices = meshCollider.sharedMesh.vertices;
            normals = meshCollider.sharedMesh.normals;
        }
    }

    #endregion

}
