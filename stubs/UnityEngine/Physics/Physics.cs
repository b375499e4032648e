// Stand-in for UnityEngine (physics): Physics — queries against collider bounds (the terrain from its
// heights) with layer masks, and the plain step: bodies move by their velocities and gravity, rest on
// the terrain, and colliders that start or stop touching get OnCollision*/OnTrigger* messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers { get; set; } = true;
        internal static int s_Steps;

        // ---- queries ----

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(ray, 0f, maxDistance, layerMask, HitsTriggers(queryTriggerInteraction), null, out hitInfo);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(ray, radius, maxDistance, layerMask, HitsTriggers(queryTriggerInteraction), null, out hitInfo);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Overlap(layerMask, queryTriggerInteraction, new Bounds(position, 2f * new Vector3(radius, radius, radius)), b => b.SqrDistance(position) <= radius * radius);

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 ax = orientation * new Vector3(halfExtents.x, 0f, 0f), ay = orientation * new Vector3(0f, halfExtents.y, 0f),
                az = orientation * new Vector3(0f, 0f, halfExtents.z);
            // The rotated box is widened to the axis-aligned box that encloses it, so colliders
            // near its corners count too; Unity tests the oriented box itself.
            var box = new Bounds(center, 2f * new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z)));
            return Overlap(layerMask, queryTriggerInteraction, box, b => b.Intersects(box));
        }
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents) => OverlapBox(center, halfExtents, Quaternion.identity);

        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // Spheres along the segment, at most a radius apart.
            int n = Mathf.Max(1, Mathf.CeilToInt(Vector3.Distance(point0, point1) / Mathf.Max(radius, 0.01f)));
            var list = new List<Collider>();
            for (int i = 0; i <= n; i++)
                foreach (var c in OverlapSphere(Vector3.Lerp(point0, point1, (float)i / n), radius, layerMask, queryTriggerInteraction))
                    if (!list.Contains(c)) list.Add(c);
            return list.ToArray();
        }

        static bool HitsTriggers(QueryTriggerInteraction q) =>
            q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);

        // The physics scene: the live colliders with their world bounds and bodies as of the last step, as
        // the engine's is when transforms are not synced at once; a new or re-enabled collider, or
        // SyncTransforms, has it rebuilt at the next query.
        internal sealed class Entry { public Collider c; public Bounds b; public Rigidbody body; public bool wheel; public int stamp; }
        static readonly List<Entry> s_Scene = new List<Entry>();
        static readonly Dictionary<Collider, Entry> s_Index = new Dictionary<Collider, Entry>();
        static readonly Dictionary<Rigidbody, List<Entry>> s_ByBody = new Dictionary<Rigidbody, List<Entry>>();
        static readonly List<TerrainCollider> s_Terrains = new List<TerrainCollider>();
        internal static bool s_Dirty = true;

        public static void SyncTransforms() { s_Dirty = true; }

        // The colliders whose bounds may meet `area`: terrains, and the others by a grid of 32 m cells over x and z.
        const float Cell = 32f;
        static readonly Dictionary<(int, int), List<Entry>> s_Grid = new Dictionary<(int, int), List<Entry>>();
        static readonly List<Entry> s_Large = new List<Entry>();
        static int s_Stamp;
        static List<Entry> Near(Bounds area)
        {
            if (s_Dirty) Rebuild();
            var found = new List<Entry>(s_Large);
            Vector3 lo = area.min, hi = area.max;
            int x0 = Mathf.FloorToInt(lo.x / Cell), x1 = Mathf.FloorToInt(hi.x / Cell), z0 = Mathf.FloorToInt(lo.z / Cell), z1 = Mathf.FloorToInt(hi.z / Cell);
            if ((long)(x1 - x0 + 1) * (z1 - z0 + 1) > s_Grid.Count)
            {
                foreach (var e in s_Scene) if (!s_Large.Contains(e) && area.Intersects(e.b)) found.Add(e);
                return found;
            }
            s_Stamp++;
            for (int x = x0; x <= x1; x++)
                for (int z = z0; z <= z1; z++)
                    if (s_Grid.TryGetValue((x, z), out var cell))
                        foreach (var e in cell)
                            if (e.stamp != s_Stamp && area.Intersects(e.b)) { e.stamp = s_Stamp; found.Add(e); }
            return found;
        }
        static void BuildGrid()
        {
            s_Grid.Clear();
            s_Large.Clear();
            foreach (var e in s_Scene)
            {
                Vector3 lo = e.b.min, hi = e.b.max;
                int x0 = Mathf.FloorToInt(lo.x / Cell), x1 = Mathf.FloorToInt(hi.x / Cell), z0 = Mathf.FloorToInt(lo.z / Cell), z1 = Mathf.FloorToInt(hi.z / Cell);
                if (e.c is TerrainCollider || (long)(x1 - x0 + 1) * (z1 - z0 + 1) > 64) { s_Large.Add(e); continue; }
                for (int x = x0; x <= x1; x++)
                    for (int z = z0; z <= z1; z++)
                    {
                        if (!s_Grid.TryGetValue((x, z), out var cell)) s_Grid[(x, z)] = cell = new List<Entry>();
                        cell.Add(e);
                    }
            }
        }
        static void Rebuild()
        {
            s_Dirty = false;
            Collider.All.RemoveAll(c => c.m_Destroyed);
            s_Scene.Clear(); s_Index.Clear(); s_ByBody.Clear(); s_Terrains.Clear();
            foreach (var c in Collider.All)
            {
                if (!c.Live) continue;
                var e = new Entry { c = c, b = c.bounds, body = c.attachedRigidbody, wheel = c is WheelCollider };
                s_Scene.Add(e);
                s_Index[c] = e;
                if (c is TerrainCollider tc) s_Terrains.Add(tc);
                if (e.body == null) continue;
                if (!s_ByBody.TryGetValue(e.body, out var list)) s_ByBody[e.body] = list = new List<Entry>();
                list.Add(e);
            }
            BuildGrid();
        }

        static bool Selectable(Entry e, int layerMask, bool triggers) =>
            !e.wheel && (triggers || !e.c.isTrigger) && (layerMask & (1 << e.c.gameObject.layer)) != 0 && e.c.Live;

        static Collider[] Overlap(int layerMask, QueryTriggerInteraction q, Bounds area, Func<Bounds, bool> touches)
        {
            bool triggers = HitsTriggers(q);
            var list = new List<Collider>();
            Vector3 center = area.center;
            float down = area.extents.y;
            foreach (var e in Near(area))
            {
                // A terrain counts when the area's center lies on or below the ground height at
                // that x and z, whatever the area's size; Unity tests the shape against the
                // terrain surface.
                if (e.c is TerrainCollider tc ? !(tc.HeightAt(center.x, center.z, out float h) && center.y - down <= h) : !touches(e.b)) continue;
                if (Selectable(e, layerMask, triggers)) list.Add(e.c);
            }
            return list.ToArray();
        }

        // Nearest hit of a ray (radius 0) or a sphere swept along it, among the colliders that pass the
        // filters and are not carried by `exclude`.
        internal static bool Cast(Ray ray, float radius, float maxDistance, int layerMask, bool triggers, Rigidbody exclude, out RaycastHit hit)
        {
            hit = default;
            bool found = false;
            var reach = new Bounds(ray.origin, Vector3.zero);
            reach.Encapsulate(ray.GetPoint(Mathf.Min(maxDistance, 1E+05f)));
            reach.Expand(2f * radius);
            foreach (var e in Near(reach))
            {
                var c = e.c;
                bool terrain = c is TerrainCollider;
                if ((exclude != null && e.body == exclude) || !Selectable(e, layerMask, triggers)) continue;
                RaycastHit h;
                if (terrain)
                {
                    // The sphere touches the ground when its lowest point does.
                    if (!((TerrainCollider)c).Raycast(new Ray(ray.origin + Vector3.down * radius, ray.direction), maxDistance, out h)) continue;
                }
                else
                {
                    Bounds b = e.b;
                    b.Expand(2f * radius);
                    // Rays and swept spheres hit each collider's axis-aligned bounds, grown by the
                    // radius on each side, not its shape as in Unity, so distance, point and
                    // normal all come from that box.
                    if (!RayBox(ray, b, out float d, out Vector3 n) || d > maxDistance) continue;
                    h = new RaycastHit { distance = d, normal = n, m_Collider = c };
                    h.point = radius > 0f ? e.b.ClosestPoint(ray.GetPoint(d)) : ray.GetPoint(d);
                }
                if (!found || h.distance < hit.distance) { hit = h; found = true; }
            }
            return found;
        }

        // A ray against a box from outside: distance and the normal of the face it enters.
        static bool RayBox(Ray ray, Bounds b, out float distance, out Vector3 normal)
        {
            normal = Vector3.zero;
            distance = 0f;
            if (b.Contains(ray.origin) || !b.IntersectRay(ray, out distance)) return false;
            Vector3 p = ray.GetPoint(distance), lo = b.min, hi = b.max;
            float best = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float dl = Math.Abs(p[i] - lo[i]), dh = Math.Abs(p[i] - hi[i]);
                if (dl < best && ray.direction[i] > 0f) { best = dl; normal = Vector3.zero; normal[i] = -1f; }
                if (dh < best && ray.direction[i] < 0f) { best = dh; normal = Vector3.zero; normal[i] = 1f; }
            }
            return true;
        }

        // ---- the step ----

        // Pairs of colliders that touch, as (lower instance id, higher instance id).
        static readonly Dictionary<(int, int), (Collider, Collider)> s_Touching = new Dictionary<(int, int), (Collider, Collider)>();

        /// <summary>
        /// This stub has no collision response: bodies pass through each other and are only lifted
        /// onto terrain, unlike Unity, which resolves contacts and pushes bodies apart.
        /// </summary>
        public static void Simulate(float step)
        {
            s_Steps++;
            HingeJoint.All.RemoveAll(j => j.m_Destroyed);
            foreach (var joint in HingeJoint.All.ToArray())
                if (joint.gameObject.IsLive && joint.gameObject.activeInHierarchy) joint.Drive(step);

            Rebuild();
            Rigidbody.All.RemoveAll(b => b.m_Destroyed);
            var moves = new List<(Rigidbody body, Entry e, Vector3 from)>();
            var none = new List<Entry>();
            bool moved = false;
            foreach (var body in Rigidbody.All.ToArray())
            {
                if (!body.gameObject.IsLive || !body.gameObject.activeInHierarchy || body.GetComponent<Joint>() != null) continue;
                if (!s_ByBody.TryGetValue(body, out var own)) own = none;
                var from = own.ConvertAll(e => e.b.center);
                if (!body.Integrate(step)) continue;
                foreach (var e in own) e.b = e.c.bounds;
                moved = true;
                body.SleepIfStill(RestOnTerrain(body, own));
                for (int i = 0; i < own.Count; i++)
                    if (!own[i].wheel) moves.Add((body, own[i], from[i]));
            }

            if (moved) BuildGrid();

            // Pairs that stopped touching (checked before this step's new pairs are added).
            var events = new List<(string message, Collider a, Collider b, ContactPoint contact)>();
            foreach (var pair in new List<(int, int)>(s_Touching.Keys))
            {
                var (a, b) = s_Touching[pair];
                if (!a.Live || !b.Live || !s_Index.TryGetValue(a, out var ea) || !s_Index.TryGetValue(b, out var eb)) { s_Touching.Remove(pair); continue; }
                if (TouchingNow(ea, eb)) continue;
                s_Touching.Remove(pair);
                events.Add((a.isTrigger || b.isTrigger ? "OnTriggerExit" : "OnCollisionExit", a, b, default));
            }
            // Pairs that started touching: each moved collider swept from where it was, its contacts in the order met (nearest first).
            foreach (var (body, e, from) in moves)
            {
                var swept = e.b;
                swept.Encapsulate(new Bounds(from, e.b.size));
                var met = new List<(string, Collider, Collider, ContactPoint contact)>();
                foreach (var o in Near(swept))
                {
                    if (o.wheel || o == e || o.body == body) continue;
                    var key = Key(e.c, o.c);
                    if (s_Touching.ContainsKey(key) || !Sweep(e, from, o, out ContactPoint contact)) continue;
                    s_Touching[key] = (e.c, o.c);
                    met.Add((e.c.isTrigger || o.c.isTrigger ? "OnTriggerEnter" : "OnCollisionEnter", e.c, o.c, contact));
                }
                events.AddRange(met.OrderBy(m => (m.contact.m_Point - from).sqrMagnitude));
            }
            // Only Enter and Exit messages are sent; Unity also sends OnCollisionStay and
            // OnTriggerStay on every step while a pair keeps touching.
            foreach (var (message, a, b, contact) in events)
            {
                Deliver(message, a, b, contact);
                var flipped = new ContactPoint { m_Point = contact.m_Point, m_Normal = -contact.m_Normal, m_ThisCollider = b, m_OtherCollider = a };
                Deliver(message, b, a, flipped);
            }
        }

        static (int, int) Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x, y) : (y, x);
        }

        // Lifts a body whose colliders reach under the terrain back onto it; true when it rests there.
        static bool RestOnTerrain(Rigidbody body, List<Entry> own)
        {
            float lift = float.NegativeInfinity;
            foreach (var e in own)
            {
                if (e.c.isTrigger) continue;
                foreach (var t in s_Terrains)
                    if (t.HeightAt(e.b.center.x, e.b.center.z, out float h)) lift = Mathf.Max(lift, h - e.b.min.y);
            }
            if (lift < -0.01f) return false;
            if (lift > 0f)
            {
                body.transform.position += new Vector3(0f, lift, 0f);
                foreach (var e in own) e.b.center += new Vector3(0f, lift, 0f);
            }
            Vector3 v = body.velocity;
            if (v.y < 0f) body.velocity = new Vector3(v.x, 0f, v.z);
            return true;
        }

        static bool TouchingNow(Entry a, Entry b)
        {
            if (b.c is TerrainCollider) (a, b) = (b, a);
            if (a.c is TerrainCollider t)
                return t.HeightAt(b.b.center.x, b.b.center.z, out float h) && b.b.min.y <= h + 0.02f;
            Bounds ab = a.b;
            ab.Expand(0.02f);
            return ab.Intersects(b.b);
        }

        // Whether collider c, moved from center `from` to where it is, touched o on the way; the contact's normal points at c.
        static bool Sweep(Entry ce, Vector3 from, Entry oe, out ContactPoint contact)
        {
            Bounds cb = ce.b;
            Vector3 to = cb.center, move = to - from;
            contact = new ContactPoint { m_ThisCollider = ce.c, m_OtherCollider = oe.c };
            if (oe.c is TerrainCollider t)
            {
                Vector3 bottom = new Vector3(0f, cb.extents.y, 0f);
                if (t.HeightAt(to.x, to.z, out float h) && to.y - bottom.y <= h + 0.001f)
                {
                    contact.m_Point = new Vector3(to.x, h, to.z);
                    contact.m_Normal = t.NormalAt(to.x, to.z);
                    return true;
                }
                if (move.sqrMagnitude < 1E-10f || !t.Raycast(new Ray(from - bottom, move), move.magnitude, out RaycastHit rh)) return false;
                contact.m_Point = rh.point;
                contact.m_Normal = rh.normal;
                return true;
            }
            Bounds ob = oe.b;
            if (cb.Intersects(ob))
            {
                contact.m_Point = ob.ClosestPoint(to);
                contact.m_Normal = Away(to, contact.m_Point, move);
                return true;
            }
            // The center's path against the other box grown by this one's extents.
            Bounds grown = ob;
            grown.Expand(cb.size);
            if (move.sqrMagnitude < 1E-10f || !RayBox(new Ray(from, move), grown, out float d, out Vector3 n) || d > move.magnitude) return false;
            Vector3 at = from + move.normalized * d;
            contact.m_Point = ob.ClosestPoint(at);
            contact.m_Normal = n;
            return true;
        }
        static Vector3 Away(Vector3 center, Vector3 point, Vector3 move)
        {
            Vector3 d = center - point;
            return d.sqrMagnitude > 1E-10f ? d.normalized : move.sqrMagnitude > 1E-10f ? -move.normalized : Vector3.up;
        }

        // Tells `self`'s object and its body's object about `other`.
        static void Deliver(string message, Collider self, Collider other, ContactPoint contact)
        {
            object arg = other;
            if (message.StartsWith("OnCollision"))
            {
                Rigidbody sb = self.attachedRigidbody, ob = other.attachedRigidbody;
                Vector3 sv = sb != null ? sb.GetPointVelocity(contact.point) : Vector3.zero, ov = ob != null ? ob.GetPointVelocity(contact.point) : Vector3.zero;
                // The Collision holds a single contact point, while Unity can report several per
                // collision.
                arg = new Collision { m_Collider = other, m_RelativeVelocity = ov - sv, m_Contacts = new[] { contact } };
            }
            GameObject go = self.gameObject, bodyGo = self.attachedRigidbody?.gameObject;
            if (go != null) go.SendEngineMessage(message, arg);
            if (bodyGo != null && bodyGo != go) bodyGo.SendEngineMessage(message, arg);
        }
    }
}
