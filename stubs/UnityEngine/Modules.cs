// Stand-in for Unity's navigation (NavMeshAgent, NavMesh), audio mixer and render-pipeline volume
// (Volume, VolumeProfile, ColorAdjustments). Not Unity: the agent walks straight to its destination over the
// ground plane y = 0; the mixer holds its exposed floats; the volume holds its saturation.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>The ground plane y = 0 is the walkable surface.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = new Vector3(sourcePosition.x, 0, sourcePosition.z) };
            return System.Math.Abs(sourcePosition.y) <= maxDistance;
        }
    }

    /// <summary>Walks straight to its destination at speed × scaled frame time unless stopped.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public bool autoBraking = true;
        public float acceleration = 8f;
        public bool isStopped;
        public bool updateRotation = true;
        bool m_HasPath;
        Vector3 m_Destination;

        public Vector3 velocity { get; private set; }
        /// <summary>A straight path is ready as soon as it is set.</summary>
        public bool pathPending => false;
        public float remainingDistance => m_HasPath ? Vector3.Distance(transform.position, m_Destination) : 0f;

        public bool SetDestination(Vector3 target)
        {
            m_Destination = target;
            m_HasPath = true;
            return true;
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            m_HasPath = false;
            return true;
        }

        void Update()
        {
            velocity = Vector3.zero;
            if (!m_HasPath || isStopped) return;
            Vector3 toGoal = m_Destination - transform.position;
            float step = speed * Time.deltaTime;
            if (toGoal.magnitude <= stoppingDistance || step <= 0) return;
            Vector3 direction = toGoal.normalized;
            transform.position = toGoal.magnitude <= step ? m_Destination : transform.position + direction * step;
            velocity = direction * speed;
            if (updateRotation) transform.rotation = Quaternion.LookRotation(direction);
        }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Its exposed floats, read from `name=value` lines.</summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Exposed;

        internal AudioMixer(IEnumerable<string> lines)
            => m_Exposed = lines.Select(l => l.Split('=')).Where(p => p.Length == 2)
                .ToDictionary(p => p[0].Trim(), p => float.Parse(p[1], CultureInfo.InvariantCulture));

        public bool SetFloat(string name, float value)
        {
            if (!m_Exposed.ContainsKey(name)) return false;
            m_Exposed[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => m_Exposed.TryGetValue(name, out value);
    }
}

namespace UnityEngine.Rendering
{
    public class VolumeComponent
    {
    }

    public class ClampedFloatParameter
    {
        public float value;

        public ClampedFloatParameter(float value) => this.value = value;

        public void Override(float x)
        {
            value = x;
        }
    }

    public class VolumeProfile : ScriptableObject
    {
        readonly List<VolumeComponent> components = new List<VolumeComponent> { new Universal.ColorAdjustments() };

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = components.OfType<T>().FirstOrDefault();
            return component != null;
        }
    }

    /// <summary>Its profile holds a ColorAdjustments override.</summary>
    public class Volume : Behaviour
    {
        public VolumeProfile profile = new VolumeProfile();
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class ColorAdjustments : VolumeComponent
    {
        public ClampedFloatParameter saturation = new ClampedFloatParameter(0f);
    }
}
