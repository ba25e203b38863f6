// Stand-in for UnityEngine's Collider, BoxCollider, CapsuleCollider, PhysicMaterial, Collision and RaycastHit
// (headless engine for this project): every collider counts as the axis-aligned box around its world shape.
using System;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial material;

        protected Collider()
        {
            Physics.colliders.Add(this);
        }

        // The body this collider moves with: a Rigidbody on its object or on the nearest parent that has one.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody b = t.GetComponent<Rigidbody>();
                    if (b != null)
                        return b;
                }
                return null;
            }
        }

        internal bool Live => this && enabled && gameObject.activeInHierarchy;

        // World box: centre c, half extents h.
        internal void Box(out Vector3 c, out Vector3 h)
        {
            Transform t = transform;
            c = t.TransformPoint(Center);
            h = Half(t.rotation, Abs(t.lossyScale));
        }

        internal abstract Vector3 Center { get; }
        internal abstract Vector3 Half(Quaternion r, Vector3 scale);

        internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Vector3 Center => center;

        internal override Vector3 Half(Quaternion r, Vector3 scale)
        {
            Vector3 e = Abs(Vector3.Scale(size, scale)) * 0.5f;
            return Abs(r * Vector3.right) * e.x + Abs(r * Vector3.up) * e.y + Abs(r * Vector3.forward) * e.z;
        }
    }

    // Upright (local y) capsule.
    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;

        internal override Vector3 Center => center;

        internal override Vector3 Half(Quaternion r, Vector3 scale)
        {
            float rad = radius * Math.Max(scale.x, scale.z);
            float seg = Math.Max(height * scale.y * 0.5f - rad, 0f);
            return Abs(r * Vector3.up) * seg + Vector3.one * rad;
        }
    }

    public class PhysicMaterial : Object
    {
    }

    public class Collision
    {
        public readonly Collider collider;

        internal Collision(Collider other)
        {
            collider = other;
        }

        // The other side: its body's object, else the collider's.
        public GameObject gameObject
        {
            get
            {
                Rigidbody b = collider.attachedRigidbody;
                return b != null ? b.gameObject : collider.gameObject;
            }
        }

        public Transform transform => gameObject.transform;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;

        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
    }
}
