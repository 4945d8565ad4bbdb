// A plain stand-in for the Unity engine, written from what the scripts in src/Assets/Scripts call,
// plus Host: the host's part. No rendering, sound, rotations, forces or solid collisions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.AI;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Only a null reference is false here. In Unity an object that has been destroyed also
        /// tests false, but here a kept reference stays true after Destroy.
        /// </summary>
        public static implicit operator bool(Object a_obj) => a_obj != null;

        // clones a GameObject with its components, each renderer with a material of its own
        public static GameObject Instantiate(GameObject a_original)
        {
            GameObject clone = new GameObject(a_original.name + "(Clone)");
            clone.m_components.Clear();
            foreach (Component component in a_original.m_components)
            {
                // The copy keeps m_started, so a script cloned from one that has started never
                // gets Start here, unlike Unity, which starts every new instance.
                Component copy = (Component)((Object)component).MemberwiseClone();
                copy.gameObject = clone;
                if (copy is MeshRenderer renderer)
                {
                    renderer.material = new Material { color = renderer.material.color };
                }
                clone.m_components.Add(copy);
            }
            clone.transform = clone.GetComponent<Transform>();
            return clone;
        }

        // takes effect at the end of the frame
        public static void Destroy(GameObject a_obj) => Host.s_destroyed.Add(a_obj);
    }

    public class GameObject : Object
    {
        internal List<Component> m_components = new List<Component>();

        public GameObject(string a_name)
        {
            name = a_name;
            transform = AddComponent<Transform>();
            Host.scene.Add(this);
        }

        public Transform transform { get; internal set; }

        /// <summary>
        /// Any object in the scene with exactly this name matches, and the first in scene order
        /// wins; Unity's Find skips inactive objects and reads a slash as a path.
        /// </summary>
        public static GameObject Find(string a_name) => Host.scene.Find(a_obj => a_obj.name == a_name);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        // also adds what [RequireComponent] names, inherited too
        public Component AddComponent(Type a_type)
        {
            foreach (RequireComponent require in a_type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!m_components.Exists(require.m_type.IsInstanceOfType))
                {
                    AddComponent(require.m_type);
                }
            }
            Component component = (Component)Activator.CreateInstance(a_type);
            component.gameObject = this;
            m_components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => m_components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        // its object's components and those of its children, through Transform.parent
        public T[] GetComponentsInChildren<T>() where T : Component
        {
            return Host.scene.Where(a_obj => IsBelow(a_obj.transform)).SelectMany(a_obj => a_obj.m_components.OfType<T>()).ToArray();
        }

        private bool IsBelow(Transform a_transform) => a_transform && (a_transform == transform || IsBelow(a_transform.parent));
    }

    public class MonoBehaviour : Component
    {
        internal bool m_started;

        // calls Start, Update or OnTriggerEnter(Collider) where the script has it
        internal void Send(string a_message, params Collider[] a_args)
        {
            Type[] types = Array.ConvertAll(a_args, a_arg => typeof(Collider));
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            GetType().GetMethod(a_message, flags, null, types, null)?.Invoke(this, a_args);
        }
    }

    public class RequireComponent : Attribute
    {
        internal Type m_type;

        public RequireComponent(Type a_type)
        {
            m_type = a_type;
        }
    }

    public class Transform : Component
    {
        private Vector3 m_forward = new Vector3(0, 0, 1);

        public Vector3 position;
        public Vector3 localScale = Vector3.one;
        public Transform parent;

        public Vector3 forward
        {
            get => m_forward;
            // Setting forward only stores the normalized direction, and a zero vector stays zero;
            // in Unity it rotates the transform.
            set => m_forward = value.normalized;
        }
    }

    public struct Vector3
    {
        public static readonly Vector3 zero = new Vector3(0, 0, 0);
        public static readonly Vector3 one = new Vector3(1, 1, 1);

        public float x;
        public float y;
        public float z;

        public Vector3(float a_x, float a_y, float a_z)
        {
            x = a_x;
            y = a_y;
            z = a_z;
        }

        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);

        public Vector3 normalized => magnitude > 1e-5f ? this * (1.0f / magnitude) : zero;

        public static Vector3 operator +(Vector3 a_a, Vector3 a_b) => new Vector3(a_a.x + a_b.x, a_a.y + a_b.y, a_a.z + a_b.z);

        public static Vector3 operator -(Vector3 a_a, Vector3 a_b) => a_a + -a_b;

        public static Vector3 operator -(Vector3 a_v) => a_v * -1.0f;

        public static Vector3 operator *(Vector3 a_v, float a_f) => new Vector3(a_v.x * a_f, a_v.y * a_f, a_v.z * a_f);

        /// <summary>
        /// This is an exact float comparison, whereas Unity's Vector3 == treats nearly equal
        /// vectors as equal.
        /// </summary>
        public static bool operator ==(Vector3 a_a, Vector3 a_b) => a_a.x == a_b.x && a_a.y == a_b.y && a_a.z == a_b.z;

        public static bool operator !=(Vector3 a_a, Vector3 a_b) => !(a_a == a_b);

        public override bool Equals(object a_obj) => a_obj is Vector3 other && this == other;

        public override int GetHashCode() => HashCode.Combine(x, y, z);

        public static float Distance(Vector3 a_a, Vector3 a_b) => (a_a - a_b).magnitude;

        public static Vector3 Lerp(Vector3 a_a, Vector3 a_b, float a_t) => a_a + (a_b - a_a) * Mathf.Clamp01(a_t);
    }

    public struct Vector2
    {
    }

    public struct Color
    {
        public static readonly Color white = new Color { r = 1, g = 1, b = 1, a = 1 };
        public static readonly Color green = new Color { g = 1, a = 1 };
        public static readonly Color red = new Color { r = 1, a = 1 };

        public float r;
        public float g;
        public float b;
        public float a;
    }

    public class Material
    {
        public Color color = Color.white;

        // nothing reads a shader's colours here
        public void SetColor(string a_name, Color a_color)
        {
        }
    }

    public class MeshRenderer : Component
    {
        public Material material = new Material();
        public bool enabled = true;
    }

    // each collider is a sphere at its object's position, radius times the largest scale
    public class Collider : Component
    {
        public bool enabled = true;
        public float radius = 0.5f;

        internal float worldRadius => radius * MathF.Max(transform.localScale.x, MathF.Max(transform.localScale.y, transform.localScale.z));
    }

    public class SphereCollider : Collider
    {
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        FreezePosition = 1,
        FreezeRotationX = 2,
        FreezeRotationY = 4,
        FreezeRotationZ = 8
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public RigidbodyConstraints constraints;
        public bool useGravity = true;
    }

    public struct RaycastHit
    {
        public Transform transform { get; internal set; }
    }

    public static class Physics
    {
        // the nearest enabled collider along the ray, passing over those that contain the origin
        public static bool Raycast(Vector3 a_origin, Vector3 a_direction, out RaycastHit a_hit, float a_maxDistance)
        {
            a_hit = new RaycastHit();
            Vector3 dir = a_direction.normalized;
            foreach (Collider collider in Host.All<Collider>())
            {
                Vector3 rel = collider.transform.position - a_origin;
                float along = rel.x * dir.x + rel.y * dir.y + rel.z * dir.z;
                float radius = collider.worldRadius;
                float offSqr = rel.magnitude * rel.magnitude - along * along;
                if (!collider.enabled || rel.magnitude <= radius || along < 0 || offSqr > radius * radius)
                {
                    continue;
                }
                float distance = along - MathF.Sqrt(radius * radius - offSqr);
                if (distance <= a_maxDistance)
                {
                    a_maxDistance = distance;
                    a_hit.transform = collider.transform;
                }
            }
            return a_hit.transform;
        }
    }

    // a named blank placeholder: there is no sound device here
    public class AudioClip : Object
    {
        public AudioClip(string a_name)
        {
            name = a_name;
        }
    }

    public class AudioSource : Component
    {
        public AudioClip clip;

        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Stop; in Unity it turns false on its own when a clip that
        /// does not loop ends.
        /// </summary>
        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode
    {
        W,
        A,
        S,
        D,
        Space,
        LeftShift
    }

    public static class Input
    {
        internal static HashSet<KeyCode> s_lastKeys = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode a_key) => Host.keys.Contains(a_key);

        // true only in the first frame that the key is held
        public static bool GetKeyDown(KeyCode a_key) => GetKey(a_key) && !s_lastKeys.Contains(a_key);
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = MathF.PI / 180.0f;

        internal static float Clamp01(float a_value) => Math.Clamp(a_value, 0.0f, 1.0f);

        public static float Lerp(float a_a, float a_b, float a_t) => a_a + (a_b - a_a) * Clamp01(a_t);

        public static float Cos(float a_f) => MathF.Cos(a_f);

        public static float Sin(float a_f) => MathF.Sin(a_f);
    }

    public static class Random
    {
        /// <summary>
        /// NextSingle never returns 1, while Unity's Random.value can.
        /// </summary>
        public static float value => System.Random.Shared.NextSingle();
    }

    public static class Debug
    {
        public static void Log(object a_message) => Console.WriteLine(a_message);

        // nothing to draw on
        public static void DrawRay(Vector3 a_start, Vector3 a_dir, Color a_color)
        {
        }
    }

    // The host's part, which is no Unity API: the scene, the keys held, and one call that steps a frame.
    public static class Host
    {
        public static readonly List<GameObject> scene = new List<GameObject>();
        public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static readonly List<GameObject> s_destroyed = new List<GameObject>();
        private static HashSet<(Collider, Collider)> s_overlaps = new HashSet<(Collider, Collider)>();

        // empties the scene and lets go of every key, for a new scene
        public static void Clear()
        {
            scene.Clear();
            keys.Clear();
            Input.s_lastKeys.Clear();
        }

        internal static List<T> All<T>() => scene.SelectMany(a_obj => a_obj.m_components.OfType<T>()).ToList();

        // one frame of a_dt seconds, in Unity's order
        public static void Step(float a_dt)
        {
            Time.deltaTime = a_dt;
            foreach (MonoBehaviour behaviour in All<MonoBehaviour>().Where(a_b => !a_b.m_started))
            {
                behaviour.m_started = true;
                behaviour.Send("Start");
            }

            foreach (Rigidbody body in All<Rigidbody>().Where(a_b => (a_b.constraints & RigidbodyConstraints.FreezePosition) == 0))
            {
                // useGravity is ignored, so bodies move only by their set velocity; Unity pulls a
                // body with useGravity on downward.
                body.transform.position += body.velocity * a_dt;
            }
            foreach (NavMeshAgent agent in All<NavMeshAgent>())
            {
                Vector3 toward = agent.destination - agent.transform.position;
                // The agent moves at a fixed 3.5 units a second, Unity's default agent speed, with
                // no acceleration, stopping distance or obstacles, and it stops exactly on its
                // destination.
                agent.transform.position += toward.normalized * MathF.Min(toward.magnitude, NavMeshAgent.speed * a_dt);
            }

            List<Collider> colliders = All<Collider>().Where(a_col => a_col.enabled).ToList();
            HashSet<(Collider, Collider)> overlaps = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    (Collider, Collider) pair = (colliders[i], colliders[j]);
                    // Any two enabled colliders that overlap get OnTriggerEnter once per new
                    // overlap; Unity would also need isTrigger and a Rigidbody.
                    if (Vector3.Distance(pair.Item1.transform.position, pair.Item2.transform.position) < pair.Item1.worldRadius + pair.Item2.worldRadius
                        && overlaps.Add(pair) && !s_overlaps.Contains(pair))
                    {
                        TriggerEnter(pair.Item1, pair.Item2);
                        TriggerEnter(pair.Item2, pair.Item1);
                    }
                }
            }
            s_overlaps = overlaps;

            foreach (MonoBehaviour behaviour in All<MonoBehaviour>().Where(a_b => a_b.m_started))
            {
                behaviour.Send("Update");
            }

            scene.RemoveAll(s_destroyed.Contains);
            s_destroyed.Clear();
            Input.s_lastKeys = new HashSet<KeyCode>(keys);
        }

        private static void TriggerEnter(Collider a_col, Collider a_other)
        {
            foreach (MonoBehaviour behaviour in a_col.gameObject.m_components.OfType<MonoBehaviour>())
            {
                behaviour.Send("OnTriggerEnter", a_other);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        private float m_fillAmount;

        public Color color = Color.white;

        public float fillAmount
        {
            get => m_fillAmount;
            set => m_fillAmount = Mathf.Clamp01(value);
        }
    }
}

namespace UnityEngine.AI
{
    // with no nav mesh here, Host.Step moves it straight toward its destination
    public class NavMeshAgent : Component
    {
        internal const float speed = 3.5f;

        public Vector3 destination;
    }
}
