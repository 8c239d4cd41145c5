// Stand-in for MetaVoiceChat's VcInputFilter: a component that changes captured samples before they are sent.
using UnityEngine;

namespace MetaVoiceChat.Input
{
    public abstract class VcInputFilter : MonoBehaviour
    {
        /// <summary>Changes (or replaces) the samples of the frame with this index.</summary>
        protected abstract void Filter(int index, ref float[] samples);

        internal void Apply(int index, ref float[] samples) => Filter(index, ref samples);
    }
}
