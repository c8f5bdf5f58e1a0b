// Stand-in for the rest of UnityEngine's core: Camera (orthographic, half-height 5 world units, centred on
// the screen), GeometryUtility, Canvas, colliders, SpriteRenderer, Animator, Physics2D (queries over the
// colliders that exist; no simulation), Screen, ScreenOrientation, SystemLanguage and the inspector attributes.
using System;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        internal const float HalfHeight = 5f;

        // The first enabled camera on an active scene object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in StandIn.live)
                {
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        Camera cam = go.GetComponent<Camera>();
                        if (cam != null && cam.enabled) return cam;
                    }
                }
                return null;
            }
        }

        static float PixelsPerUnit { get { return Screen.height / (2f * HalfHeight); } }

        /// <summary>
        /// Maps through a fixed orthographic view five units high and centred on the camera's
        /// position, ignoring the camera's rotation, size and projection settings, unlike Unity,
        /// which projects through the camera's own matrices.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float k = PixelsPerUnit;
            return new Vector3(Screen.width / 2f + (position.x - c.x) * k, Screen.height / 2f + (position.y - c.y) * k, position.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float k = PixelsPerUnit;
            return new Vector3(c.x + (position.x - Screen.width / 2f) / k, c.y + (position.y - Screen.height / 2f) / k, c.z + position.z);
        }
    }

    public static class GeometryUtility
    {
        // Left, right, bottom, top, near, far; normals point into the view.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Vector3 c = camera.transform.position;
            float hh = Camera.HalfHeight;
            float hw = hh * Screen.width / Screen.height;
            return new Plane[]
            {
                new Plane(Vector3.right, hw - c.x),
                new Plane(Vector3.left, c.x + hw),
                new Plane(Vector3.up, hh - c.y),
                new Plane(Vector3.down, c.y + hh),
                new Plane(Vector3.forward, -(c.z + 0.3f)),
                new Plane(Vector3.back, c.z + 1000f)
            };
        }
    }

    public sealed class Canvas : Behaviour
    {
    }

    public class Collider : Component
    {
        bool enabledValue = true;

        public bool enabled { get { return enabledValue; } set { enabledValue = value; } }
    }

    public class BoxCollider : Collider
    {
    }

    public class Collider2D : Behaviour
    {
    }

    public sealed class CircleCollider2D : Collider2D
    {
        internal float radius = 0.5f;
    }

    public sealed class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
    }

    // No animation clips: Play has nothing to run.
    public sealed class Animator : Behaviour
    {
        public void Play(string stateName) { }
    }

    public static class Physics2D
    {
        // No simulation, so no contact between two colliders to ignore.
        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2) { }

        // The nearest enabled collider on an active object whose circle (a CircleCollider2D's scaled radius,
        // else its position) reaches within radius of the point.
        public static Collider2D OverlapCircle(Vector2 point, float radius)
        {
            Collider2D best = null;
            float bestDistance = float.MaxValue;
            foreach (GameObject go in StandIn.live)
            {
                if (!go.activeInHierarchy) continue;
                Vector3 p = go.transform.position;
                float distance = (float)Math.Sqrt((p.x - point.x) * (p.x - point.x) + (p.y - point.y) * (p.y - point.y));
                foreach (Component c in go.components)
                {
                    Collider2D col = c as Collider2D;
                    if (col == null || !col.enabled) continue;
                    CircleCollider2D circle = col as CircleCollider2D;
                    Vector3 s = go.transform.localScale;
                    float reach = radius + (circle == null ? 0f : circle.radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)));
                    if (distance <= reach && distance < bestDistance)
                    {
                        best = col;
                        bestDistance = distance;
                    }
                }
            }
            return best;
        }
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        LandscapeLeft = 3
    }

    public static class Screen
    {
        static Screen() { StandInReset(); }
        /// <summary>
        /// Width and height are settable here and keep whatever was last assigned, unlike Unity,
        /// where they are read-only and report the actual window size.
        /// </summary>
        public static int width { get; set; }
        public static int height { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static ScreenOrientation orientation { get; set; }
        public static int sleepTimeout { get; set; }

        internal static void StandInReset()
        {
            width = 1024;
            height = 768;
            autorotateToLandscapeLeft = autorotateToLandscapeRight = autorotateToPortrait = autorotateToPortraitUpsideDown = true;
            orientation = 0;
            sleepTimeout = -2;
        }
    }

    public enum SystemLanguage
    {
        English = 10,
        Portuguese = 28,
        Spanish = 34
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is dropped here, whereas Unity's HeaderAttribute keeps it in a public
        /// header field.
        /// </summary>
        public HeaderAttribute(string header) { }
    }

    public sealed class HideInInspector : Attribute
    {
    }

    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;

        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }
}
