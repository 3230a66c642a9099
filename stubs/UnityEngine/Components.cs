// Stand-in for Unity's built-in components and assets that the game's scripts touch (Animator, Rigidbody, colliders,
// ParticleSystem, Renderer/Material, Camera, AudioSource, textures, sprites, TextAsset). Not Unity: plain records
// that hold what is set on them; there is no animation, physics, rendering or sound.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Holds parameters and the last state played; it has no states of its own, so HasState is false.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        string m_State = "";

        public float speed { get; set; } = 1f;
        /// <summary>Not Unity's: what the host's show prints, the state last played and the triggers and bools set.</summary>
        public string stateName => m_State;
        public IEnumerable<string> flagsSet => m_Bools.Where(flag => flag.Value).Select(flag => flag.Key);

        public void Play(string stateName) => m_State = stateName;
        /// <summary>
        /// A trigger here stays set until ResetTrigger, unlike Unity, where a transition that uses
        /// the trigger clears it.
        /// </summary>
        public void SetTrigger(string name) => m_Bools[name] = true;
        public void ResetTrigger(string name) => m_Bools[name] = false;
        public void SetBool(string name, bool value) => m_Bools[name] = value;
        public bool GetBool(string name) => m_Bools.TryGetValue(name, out bool value) && value;
        public void SetFloat(string name, float value) => m_Floats[name] = value;
        public float GetFloat(string name) => m_Floats.TryGetValue(name, out float value) ? value : 0f;
        /// <summary>
        /// Always false in this stub, whatever the layer and hash; Unity returns true when the
        /// controller holds that state.
        /// </summary>
        public bool HasState(int layerIndex, int stateID) => false;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(m_State);
        /// <summary>
        /// Uses string.GetHashCode, which .NET may seed differently in each process, unlike Unity's
        /// hash, which is the same on every run.
        /// </summary>
        public static int StringToHash(string name) => name.GetHashCode();
    }

    public struct AnimatorStateInfo
    {
        readonly string m_Name;
        internal AnimatorStateInfo(string name) => m_Name = name;
        public bool IsName(string name) => m_Name == name;
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
    }

    public class MeshCollider : Collider
    {
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();

        public void SetTextureOffset(string name, Vector2 value) => m_Offsets[name] = value;
        public Vector2 GetTextureOffset(string name) => m_Offsets.TryGetValue(name, out Vector2 value) ? value : Vector2.zero;
    }

    /// <summary>One material.</summary>
    public class Renderer : Component
    {
        readonly Material[] m_Materials = { new Material() };
        public Material[] materials => m_Materials;
    }

    public class Camera : Behaviour
    {
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class RenderTexture : Texture
    {
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
            => new Sprite { texture = texture, name = texture.name };
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) => this.text = text;
    }
}
