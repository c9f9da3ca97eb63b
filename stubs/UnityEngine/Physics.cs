// Stand-in for the Unity engine: simple physics (Rigidbody, SphereCollider, trigger and collision messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Mass 1. Moved at the physics step: gravity (-9.81 y) when useGravity, then a pending MovePosition or the
    // velocity.
    public class Rigidbody : Component
    {
        internal bool hasMove;
        internal Vector3 move;

        public Vector3 velocity { get; set; }
        public bool useGravity { get; set; } = true;

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public void MovePosition(Vector3 position)
        {
            move = position;
            hasMove = true;
        }

        // A force over one fixed step, on a mass of 1.
        public void AddForce(Vector3 force)
        {
            velocity = velocity + force * Time.fixedDeltaTime;
        }
    }

    public class Collider : Component
    {
        public bool isTrigger { get; set; }
    }

    // Radius scaled by the largest axis of the object's world scale.
    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public Vector3 center { get; set; }

        internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    // What OnCollisionEnter receives: the other side.
    public class Collision
    {
        internal Collision(Collider other) { collider = other; }

        public Collider collider { get; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    internal static class PhysicsWorld
    {
        private struct Pair : IEquatable<Pair>
        {
            internal SphereCollider a, b;
            public bool Equals(Pair o) { return ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b); }
            public override bool Equals(object o) { return o is Pair && Equals((Pair)o); }
            public override int GetHashCode()
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(a) * 31 + System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(b);
            }
        }

        private static HashSet<Pair> contacts = new HashSet<Pair>();

        internal static void Reset() { contacts = new HashSet<Pair>(); }

        // Moves the bodies, then sends OnTriggerEnter / OnCollisionEnter for each pair of spheres that overlaps now
        // and did not at the last step (at least one side needs a Rigidbody, as in Unity).
        internal static void Step(float dt)
        {
            List<SphereCollider> spheres = new List<SphereCollider>();
            foreach (GameObject go in Host.objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    Rigidbody body = c as Rigidbody;
                    if (body != null)
                    {
                        if (body.useGravity) body.velocity = body.velocity + new Vector3(0f, -9.81f, 0f) * dt;
                        if (body.hasMove) body.position = body.move;
                        else if (body.velocity.sqrMagnitude > 0f) body.position = body.position + body.velocity * dt;
                        body.hasMove = false;
                    }
                    SphereCollider sphere = c as SphereCollider;
                    if (sphere != null) spheres.Add(sphere);
                }
            }
            // Only entry into an overlap is detected. Nothing here sends OnTriggerStay,
            // OnTriggerExit, OnCollisionStay or OnCollisionExit, and overlapping solid spheres are
            // not pushed apart. Unity sends those messages and resolves the contact.
            HashSet<Pair> now = new HashSet<Pair>();
            List<Pair> fresh = new List<Pair>();
            for (int i = 0; i < spheres.Count; i++)
            {
                for (int j = i + 1; j < spheres.Count; j++)
                {
                    SphereCollider a = spheres[i], b = spheres[j];
                    if (ReferenceEquals(a.gameObject, b.gameObject)) continue;
                    Rigidbody ra = Body(a), rb = Body(b);
                    if ((ra == null && rb == null) || ReferenceEquals(ra, rb)) continue;
                    float reach = a.WorldRadius + b.WorldRadius;
                    if ((a.WorldCenter - b.WorldCenter).sqrMagnitude > reach * reach) continue;
                    Pair p = new Pair { a = a, b = b };
                    now.Add(p);
                    if (!contacts.Contains(p)) fresh.Add(p);
                }
            }
            contacts = now;
            foreach (Pair p in fresh)
            {
                bool trigger = p.a.isTrigger || p.b.isTrigger;
                Notify(p.a, p.b, trigger);
                Notify(p.b, p.a, trigger);
            }
        }

        private static Rigidbody Body(Collider c)
        {
            for (Transform t = c.transform; t != null; t = t.parentT)
            {
                Rigidbody r = t.go.GetComponent<Rigidbody>();
                if (r != null) return r;
            }
            return null;
        }

        // To the behaviours of the collider's object, and of its Rigidbody's object when that is another one.
        private static void Notify(Collider self, Collider other, bool trigger)
        {
            if (self == null || !self.gameObject.activeInHierarchy) return;
            object arg = trigger ? (object)other : new Collision(other);
            string message = trigger ? "OnTriggerEnter" : "OnCollisionEnter";
            List<GameObject> targets = new List<GameObject> { self.gameObject };
            Rigidbody body = Body(self);
            if (body != null && !ReferenceEquals(body.gameObject, self.gameObject)) targets.Add(body.gameObject);
            foreach (GameObject go in targets)
            {
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour m = c as MonoBehaviour;
                    if (m != null && m.awoken && go.activeInHierarchy) Host.Send(m, message, arg);
                }
            }
        }
    }
}
