// Stand-in for UnityEngine's Animator (last state cross-faded per layer, parameters) and ParticleSystem (play state, modules); nothing is animated or simulated; not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, string> _states = new Dictionary<int, string>();
        private readonly Dictionary<string, float> _parameters = new Dictionary<string, float>();

        public static int StringToHash(string name)
        {
            unchecked
            {
                uint hash = 2166136261;
                foreach (char c in name) hash = (hash ^ c) * 16777619;
                return (int)hash;
            }
        }

        /// <summary>
        /// The state is recorded at once and never checked. In Unity the cross-fade takes time, the
        /// current state info keeps the old state until it ends, and an unknown state name logs a
        /// warning.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1) => _states[layer < 0 ? 0 : layer] = stateName;
        public void Play(string stateName, int layer = -1) => CrossFade(stateName, 0f, layer);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo(_states.TryGetValue(layerIndex, out string state) ? StringToHash(state) : 0);

        public void SetBool(string name, bool value) => _parameters[name] = value ? 1f : 0f;
        public bool GetBool(string name) => GetFloat(name) != 0f;
        public void SetFloat(string name, float value) => _parameters[name] = value;
        public float GetFloat(string name) => _parameters.TryGetValue(name, out float value) ? value : 0f;
        public void SetTrigger(string name) => _parameters[name] = 1f;
    }

    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(int shortNameHash) { this.shortNameHash = shortNameHash; }
        public int shortNameHash { get; }
        public bool IsName(string name) => Animator.StringToHash(name) == shortNameHash;
    }

    public class ParticleSystem : Component
    {
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private float m_LifetimeLoss, m_Bounce;
        private bool? _playing;

        // Unity plays a playOnAwake system when its object becomes active; this one does the same until Play/Stop is called.
        public bool isPlaying => gameObject.activeInHierarchy && (_playing ?? m_PlayOnAwake);
        public bool isEmitting => isPlaying;
        public void Play() => _playing = true;
        /// <summary>
        /// isPlaying and isEmitting turn false at once. In Unity, isPlaying stays true after Stop
        /// until the emitted particles have died.
        /// </summary>
        public void Stop() => _playing = false;

        public MainModule main => new MainModule(this);
        public CollisionModule collision => new CollisionModule(this);

        // Nothing is simulated, so no particle ever collides.
        public int GetCollisionEvents(GameObject go, List<ParticleCollisionEvent> collisionEvents)
        {
            collisionEvents.Clear();
            return 0;
        }

        public struct MainModule
        {
            private readonly ParticleSystem _system;
            internal MainModule(ParticleSystem system) { _system = system; }
            public bool playOnAwake { get => _system.m_PlayOnAwake; set => _system.m_PlayOnAwake = value; }
        }

        public struct CollisionModule
        {
            private readonly ParticleSystem _system;
            internal CollisionModule(ParticleSystem system) { _system = system; }
            public float lifetimeLoss { get => _system.m_LifetimeLoss; set => _system.m_LifetimeLoss = value; }
            public float bounce { get => _system.m_Bounce; set => _system.m_Bounce = value; }
        }
    }

    public struct ParticleCollisionEvent { }
}
