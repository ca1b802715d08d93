// Stand-in for the Unity engine (UnityEngine): Physics2D (the fixed step: bodies move by velocity, overlapping colliders get trigger callbacks).
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Physics2D
    {
        /// <summary>An unordered pair of colliders.</summary>
        struct Pair
        {
            public Collider2D A, B;
            public Pair(Collider2D a, Collider2D b) { A = a; B = b; }
            public override bool Equals(object o) => o is Pair p &&
                ((ReferenceEquals(p.A, A) && ReferenceEquals(p.B, B)) || (ReferenceEquals(p.A, B) && ReferenceEquals(p.B, A)));
            public override int GetHashCode() =>
                System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(A) ^ System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(B);
        }

        /// <summary>
        /// The table starts with no layer pair ignored, and Reset returns it to that state; Unity
        /// starts from the project's layer collision matrix instead.
        /// </summary>
        static readonly bool[,] ignoredLayers = new bool[32, 32];
        static List<Pair> touching = new List<Pair>();
        static HashSet<Pair> touchingSet = new HashSet<Pair>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            ignoredLayers[layer1, layer2] = ignore;
            ignoredLayers[layer2, layer1] = ignore;
        }

        /// <summary>Every enabled collider on an active object in a scene, with its body.</summary>
        static List<Collider2D> LiveColliders()
        {
            var list = new List<Collider2D>();
            foreach (GameObject go in EngineLinks.LiveObjects())
            {
                if (go == null || !go.activeInHierarchy) continue;
                foreach (Collider2D c in go.GetComponents<Collider2D>())
                    if (c.enabled) list.Add(c);
            }
            return list;
        }

        /// <summary>
        /// Overlap here is a test of the two colliders' axis-aligned bounds, with touching edges
        /// counted; Unity tests the true shapes, so in this stub a circle or a rotated box meets
        /// whatever its bounding box touches.
        /// </summary>
        static bool Meets(Collider2D a, Rigidbody2D ba, Bounds x, Collider2D b, Rigidbody2D bb, Bounds y)
        {
            // Two solid colliders get no OnCollisionEnter2D, Stay2D or Exit2D calls and no contact
            // response in this stub, whereas Unity sends those messages and keeps dynamic bodies
            // from passing through each other.
            if (!a.isTrigger && !b.isTrigger) return false;   // only trigger pairs send callbacks here
            if (ba == null && bb == null) return false;         // a pair needs one body
            if (ba != null && ReferenceEquals(ba, bb)) return false; // colliders of one body don't meet
            if ((ba != null && !ba.simulated) || (bb != null && !bb.simulated)) return false;
            if (ignoredLayers[a.gameObject.layer & 31, b.gameObject.layer & 31]) return false;
            return x.min.x <= y.max.x && y.min.x <= x.max.x && x.min.y <= y.max.y && y.min.y <= x.max.y;
        }

        /// <summary>One fixed step: bodies move, then trigger enter/stay/exit go to both sides.</summary>
        internal static void Step(float dt)
        {
            foreach (GameObject go in EngineLinks.LiveObjects())
            {
                if (go == null || !go.activeInHierarchy) continue;
                foreach (Rigidbody2D body in go.GetComponents<Rigidbody2D>()) body.Integrate(dt);
            }

            List<Collider2D> cols = LiveColliders();
            var bodies = new Rigidbody2D[cols.Count];
            var boxes = new Bounds[cols.Count];
            for (int i = 0; i < cols.Count; i++)
            {
                bodies[i] = cols[i].attachedRigidbody;
                boxes[i] = cols[i].bounds;
            }

            var now = new List<Pair>();
            var nowSet = new HashSet<Pair>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                    if (Meets(cols[i], bodies[i], boxes[i], cols[j], bodies[j], boxes[j]))
                    {
                        var p = new Pair(cols[i], cols[j]);
                        if (nowSet.Add(p)) now.Add(p);
                    }

            List<Pair> before = touching;
            HashSet<Pair> beforeSet = touchingSet;
            touching = now;
            touchingSet = nowSet;

            foreach (Pair p in now)
            {
                string msg = beforeSet.Contains(p) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                SendPair(p, msg);
            }
            foreach (Pair p in before)
            {
                if (nowSet.Contains(p)) continue;
                if (p.A == null || p.B == null) continue;       // a destroyed side gets and gives nothing
                SendPair(p, "OnTriggerExit2D");
            }
        }

        static void SendPair(Pair p, string msg)
        {
            Send(p.A, msg, p.B);
            if (p.A == null || p.B == null) return;
            Send(p.B, msg, p.A);
        }

        /// <summary>Sends to the collider's object and, if the body sits elsewhere, to the body's object.</summary>
        static void Send(Collider2D self, string msg, Collider2D other)
        {
            if (self == null || other == null) return;
            GameObject go = self.gameObject;
            Rigidbody2D body = self.attachedRigidbody;
            go.SendMessage(msg, other, SendMessageOptions.DontRequireReceiver);
            if (body != null && self != null && !ReferenceEquals(body.gameObject, go))
                body.gameObject.SendMessage(msg, other, SendMessageOptions.DontRequireReceiver);
        }

        internal static void Reset()
        {
            touching = new List<Pair>();
            touchingSet = new HashSet<Pair>();
            System.Array.Clear(ignoredLayers, 0, ignoredLayers.Length);
        }
    }
}
