// Stand-in for Unity's Keyframe.
using System;

namespace UnityEngine
{
    // One key of an AnimationCurve: a value at a time, with the slopes arriving and leaving.
    [Serializable]
    public struct Keyframe
    {
        /// <summary>
        /// Only time, value and the two tangents are stored, unlike Unity's Keyframe, which also
        /// holds in and out weights and a weighted mode.
        /// </summary>
        [SerializeField] private float _time;
        [SerializeField] private float _value;
        [SerializeField] private float _inTangent;
        [SerializeField] private float _outTangent;

        public Keyframe(float time, float value)
        {
            _time = time;
            _value = value;
            _inTangent = 0f;
            _outTangent = 0f;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            _time = time;
            _value = value;
            _inTangent = inTangent;
            _outTangent = outTangent;
        }

        public float time
        {
            get => _time;
            set => _time = value;
        }

        public float value
        {
            get => _value;
            set => _value = value;
        }

        public float inTangent
        {
            get => _inTangent;
            set => _inTangent = value;
        }

        public float outTangent
        {
            get => _outTangent;
            set => _outTangent = value;
        }
    }
}
