// Stand-in for the Unity engine's physics: colliders as world-space boxes for ray casts, and a Rigidbody that moves by its velocity.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        internal virtual Vector3 LocalSize { get { return Vector3.one; } }

        // World box: the transform's position and scale times the collider's size (1 by default); rotation is ignored.
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale, size = LocalSize;
                return new Bounds(transform.TransformPoint(LocalCenter),
                                  new Vector3(Math.Abs(s.x * size.x), Math.Abs(s.y * size.y), Math.Abs(s.z * size.z)));
            }
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float d;
            if (!enabled || !gameObject.activeInHierarchy || !bounds.IntersectRay(ray, out d) || d > maxDistance)
                return false;
            hitInfo.collider = this;
            hitInfo.point = ray.GetPoint(d);
            hitInfo.distance = d;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return size; } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Vector3 LocalCenter { get { return center; } }
        /// <summary>
        /// Hit tests use a box with sides of 2 × radius, not the true sphere that Unity tests.
        /// </summary>
        internal override Vector3 LocalSize { get { return Vector3.one * (radius * 2); } }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity); }

        // The nearest hit among the enabled colliders of active objects.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            bool any = false;
            // No layer mask is applied, so colliders on Ignore Raycast are hit, which Unity's
            // default mask skips.
            foreach (GameObject go in Engine.WorldObjects(false))
                foreach (Component c in go.components)
                {
                    var col = c as Collider;
                    RaycastHit hit;
                    if (col != null && col.Raycast(ray, out hit, maxDistance) && (!any || hit.distance < hitInfo.distance))
                    {
                        hitInfo = hit;
                        any = true;
                    }
                }
            return any;
        }
    }

    public class Rigidbody : Component
    {
        Vector3 force;

        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }

        public void AddForce(Vector3 force) { this.force = this.force + force; }

        // Called by Engine.Step once a frame, before Update.
        internal void Simulate(float dt)
        {
            if (isKinematic)
            {
                force = Vector3.zero;
                return;
            }
            // No gravity is added and the force is not divided by mass, unlike Unity's Rigidbody,
            // which falls under gravity by default.
            velocity = velocity + force * dt;
            force = Vector3.zero;
            transform.position = transform.position + velocity * dt;
        }
    }
}
