// Stand-in for UnityEngine's Physics (headless engine for this project): queries and a plain fixed step over
// axis-aligned world boxes, with collision and trigger messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        internal static readonly List<SpringJoint> joints = new List<SpringJoint>();

        const int DefaultMask = ~(1 << 2); // all layers but Ignore Raycast
        const float Skin = 0.01f;          // this close counts as touching
        const float Slop = 1e-4f;          // overlaps up to this are left alone

        // Pairs touching (collisions) or overlapping (triggers) after the last step, in a stable order.
        static List<(Collider, Collider)> contacts = new List<(Collider, Collider)>();

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultMask)
        {
            foreach (Collider c in colliders)
                if (c.Live && (layerMask & (1 << c.gameObject.layer)) != 0)
                {
                    c.Box(out Vector3 m, out Vector3 h);
                    Vector3 g = Collider.Abs(position - m) - h;
                    g = new Vector3(Math.Max(g.x, 0f), Math.Max(g.y, 0f), Math.Max(g.z, 0f));
                    if (g.sqrMagnitude <= radius * radius)
                        return true;
                }
            return false;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) =>
            Raycast(ray.origin, ray.direction, out hitInfo, float.PositiveInfinity, DefaultMask);

        // Nearest box the ray enters within maxDistance; boxes holding the origin are not hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 d = direction.normalized;
            foreach (Collider c in colliders)
            {
                if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                c.Box(out Vector3 m, out Vector3 h);
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                for (int i = 0; i < 3; i++)
                {
                    float o = origin[i] - m[i], di = d[i], hi = h[i];
                    if (Math.Abs(di) < 1e-9f)
                    {
                        if (Math.Abs(o) > hi)
                            far = float.NegativeInfinity;
                        continue;
                    }
                    float t1 = (-hi - o) / di, t2 = (hi - o) / di;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far && near >= 0 && near <= maxDistance && (hitInfo.collider == null || near < hitInfo.distance))
                {
                    hitInfo.collider = c;
                    hitInfo.distance = near;
                    hitInfo.point = origin + d * near;
                }
            }
            return hitInfo.collider != null;
        }

        // One fixed step: springs, then each dynamic body moves and is pushed out of what it entered; then messages.
        internal static void Step(float dt)
        {
            colliders.RemoveAll(c => !c);
            bodies.RemoveAll(b => !b);
            joints.RemoveAll(j => !j);
            var live = new List<Collider>();
            var owners = new List<Rigidbody>();
            foreach (Collider c in colliders)
                if (c.Live)
                {
                    live.Add(c);
                    owners.Add(c.attachedRigidbody);
                }
            foreach (SpringJoint j in joints)
                if (j.gameObject.activeInHierarchy)
                    j.Pull(dt);
            foreach (Rigidbody b in bodies)
                if (!b.isKinematic && b.gameObject.activeInHierarchy)
                    Move(b, dt, live, owners);
            Report(live, owners);
        }

        static void Move(Rigidbody b, float dt, List<Collider> live, List<Rigidbody> owners)
        {
            Vector3 v = b.velocity;
            if (b.useGravity)
                v.y -= 9.81f * dt;
            v *= Math.Max(0f, 1f - b.drag * dt);
            for (int i = 0; i < 3; i++)
                if (b.Frozen(i))
                    v[i] = 0f;
            b.velocity = v;
            Transform t = b.transform;
            if (v.sqrMagnitude > 0)
                t.position += v * dt;
            for (int i = 0; i < live.Count; i++)
            {
                Collider own = live[i];
                if (own.isTrigger || (object)owners[i] != b)
                    continue;
                // Deepest overlaps first, so a body sunk into a row of blocks rises out of the one it stands on
                // before the seam with the next block could stop it.
                own.Box(out Vector3 a, out Vector3 ha);
                var hits = new List<(float, Collider)>();
                for (int j = 0; j < live.Count; j++)
                {
                    Collider o = live[j];
                    if (o.isTrigger || (object)owners[j] == b || Carries(o, b))
                        continue;
                    o.Box(out Vector3 m, out Vector3 h);
                    Vector3 p = Overlap(a, ha, m, h);
                    if (Math.Min(p.x, Math.Min(p.y, p.z)) > Slop)
                        hits.Add((p.x * p.y * p.z, o));
                }
                hits.Sort((p, q) => q.Item1.CompareTo(p.Item1));
                foreach ((float _, Collider o) in hits)
                {
                    own.Box(out a, out ha);
                    o.Box(out Vector3 m, out Vector3 h);
                    Vector3 p = Overlap(a, ha, m, h);
                    int k = p.x < p.y ? (p.x < p.z ? 0 : 2) : (p.y < p.z ? 1 : 2);
                    // Out along the shallowest axis, unless the body may not move on it.
                    if (p[k] <= Slop || b.Frozen(k))
                        continue;
                    float dir = a[k] < m[k] ? -1f : 1f;
                    Vector3 push = Vector3.zero;
                    push[k] = dir * p[k];
                    t.position += push;
                    if (b.velocity[k] * dir < 0)
                    {
                        Vector3 stopped = b.velocity;
                        stopped[k] = 0f;
                        b.velocity = stopped;
                    }
                }
            }
        }

        // A body riding on a collider's object (a child of it) is carried, not pushed.
        static bool Carries(Collider o, Rigidbody b)
        {
            for (Transform t = b.transform.parent; t != null; t = t.parent)
                if (t == o.transform)
                    return true;
            return false;
        }

        // Depth of overlap on each axis (negative: the gap).
        static Vector3 Overlap(Vector3 a, Vector3 ha, Vector3 b, Vector3 hb) => ha + hb - Collider.Abs(a - b);

        // Collisions need a moving body on one side and fire within Skin; triggers need a body and fire on overlap.
        // Pairs whose member is gone, inactive or disabled end without a message.
        static void Report(List<Collider> live, List<Rigidbody> owners)
        {
            int n = live.Count;
            var boxes = new (Vector3, Vector3)[n];
            for (int i = 0; i < n; i++)
                live[i].Box(out boxes[i].Item1, out boxes[i].Item2);
            var now = new List<(Collider, Collider)>();
            for (int i = 0; i < n; i++)
                for (int j = i + 1; j < n; j++)
                {
                    Rigidbody bp = owners[i], bq = owners[j];
                    if ((object)bp == bq)
                        continue;
                    Collider p = live[i], q = live[j];
                    bool trigger = p.isTrigger || q.isTrigger;
                    if (!trigger && (bp is null || bp.isKinematic) && (bq is null || bq.isKinematic))
                        continue;
                    Vector3 o = Overlap(boxes[i].Item1, boxes[i].Item2, boxes[j].Item1, boxes[j].Item2);
                    float reach = trigger ? 0f : -Skin;
                    if (o.x > reach && o.y > reach && o.z > reach)
                        now.Add((p, q));
                }
            var before = new HashSet<(Collider, Collider)>(contacts);
            var after = new HashSet<(Collider, Collider)>(now);
            List<(Collider, Collider)> old = contacts;
            contacts = now;
            foreach ((Collider p, Collider q) in now)
                if (!before.Contains((p, q)))
                {
                    bool trigger = p.isTrigger || q.isTrigger;
                    Both(p, q, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger);
                }
            foreach ((Collider p, Collider q) in old)
                if (!after.Contains((p, q)) && p.Live && q.Live && !p.isTrigger && !q.isTrigger)
                    Both(p, q, "OnCollisionExit", false);
        }

        // To the scripts (enabled or not) on each side's body's object, else on its collider's object.
        static void Both(Collider p, Collider q, string message, bool trigger)
        {
            foreach ((Collider self, Collider other) in new[] { (p, q), (q, p) })
            {
                Rigidbody b = self.attachedRigidbody;
                EngineHost.SendMessage(b ? b.gameObject : self.gameObject, message, trigger ? other : (object)new Collision(other));
            }
        }
    }
}
