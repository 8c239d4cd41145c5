// Stand-in for Unity's Animator and RuntimeAnimatorController: records parameters, layer weights and played states.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>An animator controller asset; here it only carries its name.</summary>
    public class RuntimeAnimatorController : Object
    {
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
    }

    /// <summary>
    /// Keeps what the game sets; there is no state machine, so triggers stay set and a played
    /// state stays until another is played on its layer. Parameters are keyed by hash,
    /// so calls by name and by hash agree.
    /// </summary>
    public class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController _controller;
        [SerializeField] private float _speed = 1f;

        private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        private readonly Dictionary<int, float> _floatVelocities = new Dictionary<int, float>();
        private readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();
        private readonly HashSet<int> _triggers = new HashSet<int>();
        private readonly Dictionary<int, float> _layerWeights = new Dictionary<int, float>();
        private readonly Dictionary<int, int> _playedStates = new Dictionary<int, int>();

        public static int StringToHash(string name) => StableHash.Of(name);

        /// <summary>Changing the controller rebinds the animator: parameters, weights and states start over.</summary>
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => _controller;
            set
            {
                if (ReferenceEquals(_controller, value))
                    return;

                _controller = value;
                _floats.Clear();
                _floatVelocities.Clear();
                _bools.Clear();
                _triggers.Clear();
                _layerWeights.Clear();
                _playedStates.Clear();
            }
        }

        public float speed
        {
            get => _speed;
            set => _speed = value;
        }

        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);

        public void SetFloat(int id, float value)
        {
            _floats[id] = value;
            _floatVelocities.Remove(id);
        }

        /// <summary>Moves the parameter towards the value with a critically damped spring over dampTime.</summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) =>
            SetFloat(StringToHash(name), value, dampTime, deltaTime);

        public void SetFloat(int id, float value, float dampTime, float deltaTime)
        {
            if (dampTime <= 0f)
            {
                SetFloat(id, value);
                return;
            }

            float current = GetFloat(id);
            _floatVelocities.TryGetValue(id, out float velocity);

            float omega = 2f / dampTime;
            float x = omega * deltaTime;
            float decay = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
            float change = current - value;
            float temp = (velocity + omega * change) * deltaTime;

            _floatVelocities[id] = (velocity - omega * temp) * decay;
            _floats[id] = value + (change + temp) * decay;
        }

        public float GetFloat(string name) => GetFloat(StringToHash(name));

        public float GetFloat(int id) => _floats.TryGetValue(id, out float value) ? value : 0f;

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);

        public void SetBool(int id, bool value) => _bools[id] = value;

        public bool GetBool(string name) => GetBool(StringToHash(name));

        public bool GetBool(int id) => _bools.TryGetValue(id, out bool value) && value;

        public void SetTrigger(string name)
        {
            System.Console.WriteLine($"[Animator] {this.name} trigger {name}");
            SetTrigger(StringToHash(name));
        }

        public void SetTrigger(int id) => _triggers.Add(id);

        /// <summary>Base layer weighs 1, other layers 0, until set.</summary>
        public float GetLayerWeight(int layerIndex) =>
            _layerWeights.TryGetValue(layerIndex, out float weight) ? weight : layerIndex == 0 ? 1f : 0f;

        public void SetLayerWeight(int layerIndex, float weight) => _layerWeights[layerIndex] = weight;

        /// <summary>Layer -1 (any layer) is recorded on the base layer.</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) =>
            Play(StringToHash(stateName), layer, normalizedTime);

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) =>
            _playedStates[layer < 0 ? 0 : layer] = stateNameHash;

        /// <summary>The transition is not blended: the state counts as played at once.</summary>
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1) =>
            Play(stateHashName, layer);

        /// <summary>Evaluating the graph has nothing to do here; the engine's per-frame call lands here too.</summary>
        public void Update(float deltaTime)
        {
        }
    }
}
