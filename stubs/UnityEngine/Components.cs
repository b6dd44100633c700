// Stand-in for Unity's built-in components (animation, audio, camera, particles, renderers, light, rigidbody): they keep what is set on them and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> s_HashNames = new Dictionary<int, string>();

        float m_Speed = 1f;
        RuntimeAnimatorController m_Controller;
        [NonSerialized] internal string lastState;
        [NonSerialized] internal string lastTrigger;

        public float speed { get => m_Speed; set => m_Speed = value; }
        public RuntimeAnimatorController runtimeAnimatorController { get => m_Controller; set => m_Controller = value; }

        public static int StringToHash(string name)
        {
            uint hash = 2166136261;
            foreach (char c in name) hash = (hash ^ c) * 16777619;
            int id = (int)hash;
            lock (s_HashNames) s_HashNames[id] = name;
            return id;
        }

        /// <summary>
        /// Only the state name is recorded here, unlike Unity, where a transition runs; the
        /// duration, layer and time offset are ignored.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) => lastState = stateName;
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) => lastState = stateName;
        public void SetTrigger(string name) => lastTrigger = name;

        public void SetTrigger(int id)
        {
            lock (s_HashNames) lastTrigger = s_HashNames.TryGetValue(id, out string name) ? name : id.ToString();
        }
    }

    public class AudioSource : Behaviour
    {
        AudioClip m_Clip;
        bool m_Loop;
        float m_Volume = 1f;
        bool m_PlayOnAwake = true;
        bool m_Mute;
        [NonSerialized] bool m_Playing;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public bool mute { get => m_Mute; set => m_Mute = value; }
        public bool isPlaying => m_Playing && isActiveAndEnabled;

        public void Play() => m_Playing = m_Clip != null && isActiveAndEnabled;
        public void Stop() => m_Playing = false;
        /// <summary>
        /// This does nothing in this stub, while Unity plays the clip once on top of whatever is
        /// already playing.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
    }

    public class Camera : Behaviour
    {
        float m_OrthographicSize = 5f;

        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }

        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                    if (camera.isActiveAndEnabled && camera.CompareTag("MainCamera")) return camera;
                return null;
            }
        }

        float PixelsPerUnit => Screen.height / (2f * m_OrthographicSize);

        /// <summary>
        /// This always maps as an orthographic camera, with orthographicSize as half the screen
        /// height in world units; Unity also maps for perspective cameras, which this stub does
        /// not.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float k = PixelsPerUnit;
            return new Vector3(local.x * k + Screen.width * 0.5f, local.y * k + Screen.height * 0.5f, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float k = PixelsPerUnit;
            Vector3 local = new Vector3((position.x - Screen.width * 0.5f) / k, (position.y - Screen.height * 0.5f) / k, position.z);
            return transform.position + transform.rotation * local;
        }
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] bool m_Playing;

        public bool isPlaying => m_Playing && gameObject.activeInHierarchy;

        /// <summary>
        /// This only sets a flag; no particles are emitted or simulated, unlike Unity.
        /// </summary>
        public void Play() => m_Playing = gameObject.activeInHierarchy;
        public void Stop() => m_Playing = false;
    }

    public class Renderer : Component
    {
        bool m_Enabled = true;
        Material m_Material;
        int m_SortingOrder;
        [NonSerialized] bool m_OwnsMaterial;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }

        public Material material
        {
            get
            {
                if (!m_OwnsMaterial)
                {
                    m_Material = m_Material != null ? new Material(m_Material) { name = m_Material.name + " (Instance)" } : new Material { name = "Default-Material (Instance)" };
                    m_OwnsMaterial = true;
                }
                return m_Material;
            }
            set { m_Material = value; m_OwnsMaterial = false; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        Sprite m_Sprite;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }

    public sealed class MeshFilter : Component
    {
        Mesh m_Mesh;
        [NonSerialized] bool m_OwnsMesh;

        public Mesh mesh
        {
            get
            {
                if (!m_OwnsMesh)
                {
                    m_Mesh = m_Mesh != null ? new Mesh(m_Mesh) { name = m_Mesh.name + " Instance" } : new Mesh();
                    m_OwnsMesh = true;
                }
                return m_Mesh;
            }
            set { m_Mesh = value; m_OwnsMesh = false; }
        }
    }

    public sealed class Light : Behaviour
    {
        Color m_Color = Color.white;

        public Color color { get => m_Color; set => m_Color = value; }
    }

    public sealed class Rigidbody : Component
    {
        Vector3 m_Velocity;
        RigidbodyConstraints m_Constraints;
        bool m_IsKinematic;

        public Vector3 velocity { get => m_Velocity; set => m_Velocity = value; }
        public RigidbodyConstraints constraints { get => m_Constraints; set => m_Constraints = value; }
        public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }

        /// <summary>
        /// This is ignored in this stub, so velocity never changes; Unity applies the force to the
        /// body in the physics step according to mode.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode) { }
    }
}
