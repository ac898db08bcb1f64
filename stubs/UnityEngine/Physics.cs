// Stand-in for Unity's engine (UnityEngine): plain rigidbodies and trigger colliders.
// No gravity and no solid collisions: the game applies its own gravity and uses triggers only.
// Written from the game's calls; not Unity's code.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        Vector3 acceleration;

        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float drag;
        public float mass = 1f;
        public bool isKinematic;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        /// <summary>
        /// The position is set at once. Unity moves the body during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 target) { position = target; }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: acceleration += force / mass; break;
                case ForceMode.Acceleration: acceleration += force; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                case ForceMode.VelocityChange: velocity += force; break;
            }
        }

        internal void Step(float dt)
        {
            if (!isKinematic)
            {
                // Unlike Unity, angularVelocity is never applied, so the body's rotation does not
                // change here.
                velocity += acceleration * dt;
                velocity *= Mathf.Clamp01(1f - drag * dt);
                position += velocity * dt;
            }
            acceleration = Vector3.zero;
        }
    }

    public class Collision { }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        // World bounds, axis-aligned, by position and scale.
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.GetComponent<Rigidbody>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        internal static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }

        internal bool Overlaps(Collider other)
        {
            SphereCollider sphere = this as SphereCollider ?? other as SphereCollider;
            // Boxes and meshes are tested by their axis-aligned world bounds, so rotation and the
            // mesh's real shape are ignored. Unity tests the oriented box and the mesh itself.
            if (sphere == null) return bounds.Intersects(other.bounds);
            Collider rest = sphere == this ? other : this;
            Vector3 centre = sphere.bounds.center;
            Bounds b = rest.bounds;
            Vector3 nearest = rest is SphereCollider ? b.center : new Vector3(Mathf.Clamp(centre.x, b.min.x, b.max.x),
                Mathf.Clamp(centre.y, b.min.y, b.max.y), Mathf.Clamp(centre.z, b.min.z, b.max.z));
            float reach = sphere.WorldRadius + (rest is SphereCollider ? ((SphereCollider)rest).WorldRadius : 0f);
            return (nearest - centre).sqrMagnitude <= reach * reach;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;

        public override Bounds bounds
        {
            get { return new Bounds(transform.TransformPoint(center), Abs(Vector3.Scale(size, transform.lossyScale))); }
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public Vector3 center;

        internal float WorldRadius
        {
            get { Vector3 s = Abs(transform.lossyScale); return radius * Mathf.Max(s.x, Mathf.Max(s.y, s.z)); }
        }

        public override Bounds bounds
        {
            get { return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * WorldRadius)); }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        public override Bounds bounds
        {
            get
            {
                if (sharedMesh == null) return base.bounds;
                Bounds local = sharedMesh.bounds;
                return new Bounds(transform.TransformPoint(local.center), Abs(Vector3.Scale(local.size, transform.lossyScale)));
            }
        }
    }
}
