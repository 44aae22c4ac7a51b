// Stand-in for UnityEngine's physics (LayerMask, Physics queries, colliders, Rigidbody, Bounds, Ray, RaycastHit): plain geometry
// over the enabled colliders of live active objects, no simulation; not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        // Fixed layer table: Unity's built-in layers plus the game's layer names the mod asks for.
        static readonly string[] s_nomes = new string[32];

        static LayerMask()
        {
            string[] nomes = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
                "character", "piece", "terrain", "item", "static_solid", "piece_nonsolid", "Default_small", "vehicle",
                "character_net", "character_ghost", "character_noenv" };
            Array.Copy(nomes, s_nomes, nomes.Length);
        }

        public static int NameToLayer(string layerName) => Array.IndexOf(s_nomes, layerName);
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? s_nomes[layer] ?? "" : "";

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }

    public enum QueryTriggerInteraction { Ignore = 1, Collide = 2 }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    // point: where the ray (a sphere cast's centre) is when it touches.
    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider { get; set; }
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 min => center - size * 0.5f;
        public Vector3 max => center + size * 0.5f;

        public Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 a = min, b = max;
            return new Vector3(Mathf.Clamp(p.x, a.x, b.x), Mathf.Clamp(p.y, a.y, b.y), Mathf.Clamp(p.z, a.z, b.z));
        }
    }

    // Base shape: a box of local size 1 at the transform (what a MeshCollider without a mesh stands for).
    public class Collider : Component
    {
        /// <summary>
        /// enabled is always true and cannot be set here; Unity's Collider.enabled can be switched
        /// off, which keeps the collider out of queries.
        /// </summary>
        public bool enabled { get; } = true;
        public bool isTrigger { get; set; }
        internal virtual Vector3 Centro => Vector3.zero;
        internal virtual Vector3 Tamanho => Vector3.one;

        public virtual Bounds bounds
        {
            get
            {
                Vector3 c = Centro, h = Tamanho * 0.5f;
                Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), hi = lo * -1f;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 p = transform.TransformPoint(c + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
                    lo = new Vector3(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y), Math.Min(lo.z, p.z));
                    hi = new Vector3(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y), Math.Max(hi.z, p.z));
                }
                return new Bounds((lo + hi) * 0.5f, hi - lo);
            }
        }

        public virtual Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 l = transform.InverseTransformPoint(position), c = Centro, h = Tamanho * 0.5f;
            l = new Vector3(Mathf.Clamp(l.x, c.x - h.x, c.x + h.x), Mathf.Clamp(l.y, c.y - h.y, c.y + h.y), Mathf.Clamp(l.z, c.z - h.z, c.z + h.z));
            return transform.TransformPoint(l);
        }

        // Distance t along the unit direction d at which a sphere of radius r from o first touches the shape
        // (r = 0: a ray). Shapes that already hold the start are not hit, as in Unity.
        internal virtual bool Cast(Vector3 o, Vector3 d, float r, out float t)
        {
            t = 0f;
            // Ray in the box's local space: o + d*t maps to lo + ld*t, so t stays in world units.
            Vector3 lo = transform.InverseTransformPoint(o), ld = transform.InverseTransformPoint(o + d) - lo;
            Vector3 s = transform.lossyScale, c = Centro, h = Tamanho * 0.5f;
            float[] po = { lo.x, lo.y, lo.z }, pd = { ld.x, ld.y, ld.z };
            float[] mn = { c.x - h.x, c.y - h.y, c.z - h.z }, mx = { c.x + h.x, c.y + h.y, c.z + h.z }, sc = { s.x, s.y, s.z };
            float t0 = float.MinValue, t1 = float.MaxValue;
            bool dentro = true;
            for (int i = 0; i < 3; i++)
            {
                float m = sc[i] != 0f ? r / Math.Abs(sc[i]) : 0f;
                float a = mn[i] - m, b = mx[i] + m;
                if (po[i] < a || po[i] > b) dentro = false;
                if (Math.Abs(pd[i]) < 1e-9f)
                {
                    if (po[i] < a || po[i] > b) return false;
                    continue;
                }
                float ta = (a - po[i]) / pd[i], tb = (b - po[i]) / pd[i];
                if (ta > tb) (ta, tb) = (tb, ta);
                t0 = Math.Max(t0, ta);
                t1 = Math.Min(t1, tb);
            }
            if (dentro || t0 > t1 || t0 < 0f) return false;
            t = t0;
            return true;
        }

        internal float Escala { get { Vector3 s = transform.lossyScale; return Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }

        // Sphere and capsule: the points within r of the segment a-b (a sphere's segment is its centre).
        internal static Vector3 NoSegmento(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float l = ab.sqrMagnitude;
            return l < 1e-9f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l);
        }

        internal static Bounds CaixaRedonda(Vector3 a, Vector3 b, float r)
        {
            Vector3 lo = new Vector3(Math.Min(a.x, b.x) - r, Math.Min(a.y, b.y) - r, Math.Min(a.z, b.z) - r);
            Vector3 hi = new Vector3(Math.Max(a.x, b.x) + r, Math.Max(a.y, b.y) + r, Math.Max(a.z, b.z) + r);
            return new Bounds((lo + hi) * 0.5f, hi - lo);
        }

        internal static Vector3 PertoRedondo(Vector3 a, Vector3 b, float r, Vector3 p)
        {
            Vector3 q = NoSegmento(a, b, p), v = p - q;
            return v.magnitude <= r ? p : q + v.normalized * r;
        }

        // Swept as a row of spheres along the segment, half a radius apart.
        internal static bool CastRedondo(Vector3 o, Vector3 d, Vector3 a, Vector3 b, float raio, out float t)
        {
            t = 0f;
            if ((o - NoSegmento(a, b, o)).magnitude <= raio) return false;
            int passos = Math.Max(1, (int)Math.Ceiling((b - a).magnitude / Math.Max(0.01f, raio * 0.5f)));
            bool achou = false;
            for (int i = 0; i <= passos; i++)
            {
                if (CastEsfera(o, d, a + (b - a) * (i / (float)passos), raio, out float ti) && (!achou || ti < t))
                {
                    achou = true;
                    t = ti;
                }
            }
            return achou;
        }

        internal static bool CastEsfera(Vector3 o, Vector3 d, Vector3 c, float raio, out float t)
        {
            t = 0f;
            Vector3 oc = o - c;
            float b = Vector3.Dot(oc, d), q = oc.sqrMagnitude - raio * raio;
            if (q <= 0f) return false;
            float disc = b * b - q;
            if (disc < 0f || b > 0f) return false;
            t = -b - (float)Math.Sqrt(disc);
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 Centro => center;
        internal override Vector3 Tamanho => size;
    }

    public class MeshCollider : Collider
    {
        /// <summary>
        /// convex is kept but changes nothing here, since the mesh collider is the unit box; in
        /// Unity it makes the collider use the mesh's convex hull.
        /// </summary>
        public bool convex;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        Vector3 Meio => transform.TransformPoint(center);
        public override Bounds bounds => CaixaRedonda(Meio, Meio, radius * Escala);
        public override Vector3 ClosestPoint(Vector3 position) => PertoRedondo(Meio, Meio, radius * Escala, position);
        internal override bool Cast(Vector3 o, Vector3 d, float r, out float t) => CastRedondo(o, d, Meio, Meio, radius * Escala + r, out t);
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        public int direction = 1;   // axis: 0 x, 1 y, 2 z

        Vector3 Ponta(float lado)
        {
            float meio = Math.Max(0f, height * 0.5f - radius) * lado;
            return transform.TransformPoint(center + new Vector3(direction == 0 ? meio : 0f, direction == 1 ? meio : 0f, direction == 2 ? meio : 0f));
        }

        /// <summary>
        /// The radius is scaled by the largest of all three scale axes here; Unity scales it by the
        /// larger of the two axes across the capsule's direction.
        /// </summary>
        public override Bounds bounds => CaixaRedonda(Ponta(-1f), Ponta(1f), radius * Escala);
        public override Vector3 ClosestPoint(Vector3 position) => PertoRedondo(Ponta(-1f), Ponta(1f), radius * Escala, position);
        internal override bool Cast(Vector3 o, Vector3 d, float r, out float t) => CastRedondo(o, d, Ponta(-1f), Ponta(1f), radius * Escala + r, out t);
    }

    /// <summary>
    /// No body is simulated here, so velocities and gravity are only stored; Unity moves a
    /// non-kinematic body by them at every physics step.
    /// </summary>
    public class Rigidbody : Component
    {
        public Vector3 linearVelocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        /// <summary>
        /// The position can only be written here, and writing it moves the transform at once;
        /// Unity's Rigidbody.position can also be read, and the transform follows it at the next
        /// physics step.
        /// </summary>
        public Vector3 position { set => transform.position = value; }
    }

    public static class Physics
    {
        static IEnumerable<Collider> Colisores(int mask, QueryTriggerInteraction q)
        {
            foreach (GameObject go in GameObject.StandInAll)
            {
                if (go.layer < 0 || go.layer > 31 || (mask & (1 << go.layer)) == 0) continue;
                foreach (Collider c in go.GetComponents<Collider>())
                {
                    if (c && c.enabled && !(c.isTrigger && q == QueryTriggerInteraction.Ignore)) yield return c;
                }
            }
        }

        static List<RaycastHit> Lancar(Vector3 o, Vector3 dir, float raio, float maxDistance, int mask, QueryTriggerInteraction q)
        {
            var hits = new List<RaycastHit>();
            Vector3 d = dir.normalized;
            if (d.sqrMagnitude < 0.5f) return hits;
            foreach (Collider c in Colisores(mask, q))
            {
                if (c.Cast(o, d, raio, out float t) && t <= maxDistance)
                    hits.Add(new RaycastHit { point = o + d * t, distance = t, collider = c });
            }
            return hits;
        }

        static bool Primeiro(List<RaycastHit> hits, out RaycastHit hit)
        {
            hit = default;
            foreach (RaycastHit h in hits)
            {
                if (hit.collider == null || h.distance < hit.distance) hit = h;
            }
            return hit.collider != null;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
            => Primeiro(Lancar(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
            => Raycast(origin, direction, out _, maxDistance, layerMask, queryTriggerInteraction);

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
            => Lancar(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction).ToArray();

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
            => RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
            => Primeiro(Lancar(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
            => Raycast(start, end - start, (end - start).magnitude, layerMask, queryTriggerInteraction);

        /// <summary>
        /// This overload always hits triggers here; Unity's uses QueryTriggerInteraction.UseGlobal,
        /// which follows Physics.queriesHitTriggers.
        /// </summary>
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask) => Linecast(start, end, layerMask, QueryTriggerInteraction.Collide);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            var res = new List<Collider>();
            foreach (Collider c in Colisores(layerMask, queryTriggerInteraction))
            {
                if ((c.ClosestPoint(position) - position).magnitude <= radius) res.Add(c);
            }
            return res.ToArray();
        }

        // Points along the segment half a radius apart, each tested like OverlapSphere.
        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            int passos = Math.Max(1, (int)Math.Ceiling((end - start).magnitude / Math.Max(0.01f, radius * 0.5f)));
            foreach (Collider c in Colisores(layerMask, queryTriggerInteraction))
            {
                for (int i = 0; i <= passos; i++)
                {
                    Vector3 p = start + (end - start) * (i / (float)passos);
                    if ((c.ClosestPoint(p) - p).magnitude <= radius) return true;
                }
            }
            return false;
        }
    }
}
