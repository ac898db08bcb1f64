/*
 * Pushes any RigidbodyControl inside this box trigger out along the box's up axis, harder the
 * deeper it sits below the top face.
 */
using UnityEngine;

public class SquishyCollider : MonoBehaviour
{
    #region Variables

    private new Transform transform;
    private BoxCollider boxCollider;

    public float force = 200f;

    #endregion

    #region Methods

    private void Start()
    {
        transform = GetComponent<Transform>();
        boxCollider = GetComponent<BoxCollider>();
    }


    protected void OnTriggerEnter(Collider col)
    {
    }

    protected void OnTriggerStay(Collider col)
    {
        RigidbodyControl r = col.gameObject.GetComponent<RigidbodyControl>();
        if(r != null)
        {
            Vector3 point = transform.InverseTransformPoint(col.transform.position);

            // dist is the depth below the top face minus 0.05; squaring the clamped value gives,
            // say, a quarter of force at depth 0.55.
            float dist = - (point.y - boxCollider.size.y / 2) - .05f;
            float p = Mathf.Clamp01(dist);
            r.Repel(p * p * force * transform.up);
        }
    }

    #endregion
}
