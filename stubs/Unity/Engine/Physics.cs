// Stand-in for Unity's cameras, colliders and Physics2D: plain geometry on the objects'
// positions and collider sizes (an orthographic camera, axis-aligned boxes).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static Camera s_pMain;
        /// <summary>
        /// Unity's new cameras start at 5.
        /// </summary>
        public float orthographicSize = 6.4f;

        /// <summary>The scene's camera; the unwritten scene's one is a blank "Main Camera".</summary>
        public static Camera main
        {
            get
            {
                // Unity returns the first enabled camera tagged MainCamera, or null when there is
                // none; this stub creates one on a blank object.
                if (!s_pMain) s_pMain = StandIn.Player.CreateBlank("Main Camera", null).AddComponent<Camera>();
                return s_pMain;
            }
        }

        float UnitsPerPixel { get { return orthographicSize * 2f / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            // Only an orthographic camera facing along z is modelled; the camera's rotation and
            // any perspective projection are ignored, unlike in Unity.
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
        public Vector3 ViewportToScreenPoint(Vector3 p) { return new Vector3(p.x * Screen.width, p.y * Screen.height, p.z); }
        public Vector3 WorldToViewportPoint(Vector3 p) { return ScreenToViewportPoint(WorldToScreenPoint(p)); }
        public Vector3 ViewportToWorldPoint(Vector3 p) { return ScreenToWorldPoint(ViewportToScreenPoint(p)); }
    }

    public class Collider : Behaviour { public bool isTrigger; }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset = Vector2.zero;

        internal virtual Vector2 Size { get { return Vector2.zero; } }

        /// <summary>The collider's box in the world: min and max corners.</summary>
        internal void Bounds(out Vector2 min, out Vector2 max)
        {
            Vector3 s = transform.lossyScale;
            Vector3 p = transform.position;
            Vector2 c = new Vector2(p.x + offset.x * s.x, p.y + offset.y * s.y);
            Vector2 h = new Vector2(Math.Abs(Size.x * s.x) / 2f, Math.Abs(Size.y * s.y) / 2f);
            min = c - h; max = c + h;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 Size { get { return size; } }
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        /// <summary>
        /// The capsule is treated as its bounding box, without Unity's rounded ends.
        /// </summary>
        internal override Vector2 Size { get { return size; } }
    }

    public struct Ray2D
    {
        public Vector2 origin;
        public Vector2 direction;
        public Ray2D(Vector2 origin, Vector2 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        static IEnumerable<Collider2D> Colliders()
        {
            // Every layer is searched here; Unity's default layer mask leaves out the Ignore
            // Raycast layer.
            return StandIn.Player.LiveComponents().OfType<Collider2D>().Where(c => c.enabled && c.gameObject.activeInHierarchy);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            RaycastHit2D[] hits = RaycastAll(origin, direction, distance);
            return hits.Length > 0 ? hits[0] : new RaycastHit2D();
        }

        /// <summary>The colliders the segment from origin along direction for distance meets, nearest first; of
        /// colliders met as near, the one drawn in front (the lower z, nearer the camera) first.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance)
        {
            Vector2 d = direction.normalized;
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Colliders())
            {
                Vector2 min, max;
                c.Bounds(out min, out max);
                float t0 = 0f, t1 = distance;
                if (Slab(origin.x, d.x, min.x, max.x, ref t0, ref t1) && Slab(origin.y, d.y, min.y, max.y, ref t0, ref t1))
                    hits.Add(new RaycastHit2D { collider = c, distance = t0, point = origin + d * t0 });
            }
            return hits.OrderBy(h => h.distance).ThenBy(h => h.collider.transform.position.z).ToArray();
        }

        static bool Slab(float o, float d, float min, float max, ref float t0, ref float t1)
        {
            if (Math.Abs(d) < 1e-7f) return o >= min && o <= max;
            float a = (min - o) / d, b = (max - o) / d;
            if (a > b) { float x = a; a = b; b = x; }
            t0 = Math.Max(t0, a); t1 = Math.Min(t1, b);
            return t0 <= t1;
        }

        /// <summary>
        /// angle is ignored and both the query box and the colliders' boxes stay axis-aligned;
        /// Unity rotates the query box by angle.
        /// </summary>
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle)
        {
            Vector2 half = new Vector2(Math.Abs(size.x) / 2f, Math.Abs(size.y) / 2f);
            return Colliders().Where(c =>
            {
                Vector2 min, max;
                c.Bounds(out min, out max);
                return point.x - half.x <= max.x && point.x + half.x >= min.x && point.y - half.y <= max.y && point.y + half.y >= min.y;
            }).ToArray();
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            return Colliders().Where(c =>
            {
                Vector2 min, max;
                c.Bounds(out min, out max);
                Vector2 n = new Vector2(Mathf.Clamp(point.x, min.x, max.x), Mathf.Clamp(point.y, min.y, max.y));
                return (n - point).sqrMagnitude <= radius * radius;
            }).ToArray();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads a registered scene: at once outside a frame, else once the current frame ends.</summary>
        public static void LoadScene(string sceneName) { StandIn.Player.LoadScene(sceneName); }
    }
}
