// Stand-in for UnityEngine's Rigidbody, RigidbodyConstraints and SpringJoint (headless engine for this project):
// state only; Physics.Step moves the bodies (mass 1, no rotation).
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        public bool isKinematic;
        public float drag;
        public float angularDrag = 0.05f;
        public RigidbodyConstraints constraints;

        public Rigidbody()
        {
            Physics.bodies.Add(this);
        }

        internal bool Frozen(int axis) => ((int)constraints & (2 << axis)) != 0;
    }

    public enum RigidbodyConstraints
    {
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezeRotation = 112
    }

    public class SpringJoint : Component
    {
        public Vector3 anchor;
        public float spring = 10f;
        public float damper = 0.2f;
        public float maxDistance;
        Rigidbody body;
        Vector3 grip;

        public SpringJoint()
        {
            Physics.joints.Add(this);
        }

        public Rigidbody connectedBody
        {
            get => body;
            set
            {
                body = value;
                // As Unity's auto-configured connected anchor: the body is held by the point under the anchor now.
                if (value)
                    grip = Anchor - value.transform.position;
            }
        }

        Vector3 Anchor => transform.TransformPoint(anchor);

        // The spring acts once the held point is farther than maxDistance from the anchor.
        internal void Pull(float dt)
        {
            if (!body || body.isKinematic || !body.gameObject.activeInHierarchy)
                return;
            Vector3 d = Anchor - body.transform.position - grip;
            float dist = d.magnitude;
            if (dist <= maxDistance)
                return;
            Vector3 n = d / dist;
            body.velocity += n * ((spring * (dist - maxDistance) - damper * Vector3.Dot(body.velocity, n)) * dt);
        }
    }
}
