// Stand-in of the Unity engine (UnityEngine): physics, rendering, audio and legacy animation
// components. Nothing is drawn or heard: each keeps the state the scripts set and read, raycasts
// hit box colliders, sounds are printed, and animation clips send their events as time passes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
    }

    public static class Physics
    {
        // The nearest enabled box collider of an active object on a layer of the mask that the ray
        // enters.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            var dir = direction.normalized;
            // Only box colliders are tested here, unlike Unity, where a ray also hits spheres,
            // capsules, meshes and every other collider shape.
            foreach (var box in Object.FindObjectsOfType<BoxCollider>().Where(b => b.enabled && (layerMask & (1 << b.gameObject.layer)) != 0))
            {
                var t = box.transform;
                var o = t.InverseTransformPoint(origin);
                var d = t.InverseTransformPoint(origin + dir) - o;
                float near = float.MinValue, far = float.MaxValue;
                int axis = 0;
                for (int i = 0; i < 3; i++)
                {
                    float oi = Get(o, i), di = Get(d, i), lo = -Get(box.size, i) / 2, hi = lo + Get(box.size, i);
                    if (Math.Abs(di) < 1e-9f)
                    {
                        if (oi < lo || oi > hi)
                            far = float.MinValue;
                        continue;
                    }
                    float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                    if (Math.Min(t1, t2) > near)
                    {
                        near = Math.Min(t1, t2);
                        axis = i;
                    }
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near < 0 || near > far || near > maxDistance || (hitInfo.collider != null && near >= hitInfo.distance))
                    continue;
                var localNormal = Set(Vector3.zero, axis, Get(d, axis) > 0 ? -1 : 1);
                hitInfo = new RaycastHit { point = origin + dir * near, distance = near, collider = box, normal = t.TransformDirection(localNormal) };
            }
            return hitInfo.collider != null;
        }

        private static float Get(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;

        private static Vector3 Set(Vector3 v, int i, float value)
        {
            if (i == 0) v.x = value; else if (i == 1) v.y = value; else v.z = value;
            return v;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
    }

    public class Texture : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        /// <summary>
        /// A plain field, null until something sets it, unlike Unity, where reading material gives
        /// the renderer its own copy of its shared material.
        /// </summary>
        public Material material;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[0];

        public void SetVertexCount(int count)
        {
            Array.Resize(ref positions, count);
        }

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
        public float range = 10f;
    }

    public class ParticleSystem : Component
    {
        public bool enableEmission = true;
        public float time;
        public bool isPlaying;

        public void Play(bool withChildren = true)
        {
            isPlaying = true;
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Pause or Stop in this stub, unlike Unity, where it turns
        /// false by itself once the clip has finished playing.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        // The speaker: a sound played is printed with its clip's name.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            Console.WriteLine("[sound] " + clip.name);
        }
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class AnimationClip : Object
    {
        public float length;
        internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
        internal readonly List<(string path, Type type, string property, AnimationCurve curve)> curves = new List<(string, Type, string, AnimationCurve)>();

        public void AddEvent(AnimationEvent evt)
        {
            events.Add(evt);
            events.Sort((a, b) => a.time.CompareTo(b.time));
        }

        // Animates a float field of a component, or the object's "m_IsActive" flag for GameObject.
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            curves.Add((relativePath, type, propertyName, curve));
        }

        // Moves a playing clip on by dt; sends the events passed and applies the curves. False at its end.
        internal bool Advance(GameObject target, ref float time, float dt)
        {
            float from = time, to = time += dt;
            bool end = to >= length;
            foreach (var e in events.Where(e => e.time >= from && (e.time < to || end)).ToList())
                target.SendMessage(e.functionName);
            foreach (var c in curves)
            {
                var go = c.path == "" ? target : target.transform.Find(c.path)?.gameObject;
                float value = c.curve.Evaluate(Math.Min(time, length));
                if (c.type == typeof(GameObject))
                    go.SetActive(value > 0.5f);
                else
                    c.type.GetField(c.property, BindingFlags.Public | BindingFlags.Instance).SetValue(go.components.First(x => c.type.IsInstanceOfType(x)), value);
            }
            return !end;
        }
    }

    // Legacy animation: named clips played one at a time.
    public class Animation : Behaviour
    {
        [SerializeField]
        private Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        private string playing;
        private float time;

        public bool isPlaying => playing != null;

        public void AddClip(AnimationClip clip, string newName)
        {
            clips[newName] = clip;
        }

        public bool Play(string animation)
        {
            if (!gameObject.activeInHierarchy || !clips.ContainsKey(animation))
                return false;
            playing = animation;
            time = 0;
            return true;
        }

        public void Stop()
        {
            playing = null;
        }

        public void Stop(string name)
        {
            if (playing == name)
                playing = null;
        }

        private void Update()
        {
            if (playing != null && !clips[playing].Advance(gameObject, ref time, Time.deltaTime))
                playing = null;
        }

        private void OnDisable()
        {
            playing = null;
        }
    }

    // Triggers; a trigger that the controller maps to a clip plays it.
    public class Animator : Behaviour
    {
        [SerializeField]
        private Dictionary<string, AnimationClip> triggerClips = new Dictionary<string, AnimationClip>();
        private readonly HashSet<string> triggers = new HashSet<string>();
        private AnimationClip playing;
        private float time;

        // What the animator controller asset holds: the clip that a trigger starts.
        public void AddTriggerClip(string trigger, AnimationClip clip)
        {
            triggerClips[trigger] = clip;
        }

        public void SetTrigger(string name)
        {
            if (triggerClips.TryGetValue(name, out var clip) && gameObject.activeInHierarchy)
            {
                playing = clip;
                time = 0;
            }
            else
            {
                triggers.Add(name);
            }
        }

        public void ResetTrigger(string name)
        {
            triggers.Remove(name);
        }

        private void Update()
        {
            if (playing != null && !playing.Advance(gameObject, ref time, Time.deltaTime))
                playing = null;
        }
    }
}
