// Stand-in for MetaVoiceChat's VcMicAudioInput: the microphone input; the example hands it the captured samples.
using System;
using UnityEngine;

namespace MetaVoiceChat.Input.Mic
{
    public class VcMicAudioInput : MonoBehaviour
    {
        [SerializeField] private string _selectedDevice;

        private int _frameIndex;

        public void SetSelectedDevice(string device)
        {
            _selectedDevice = device;
            RestartRecording();
        }

        public void RestartRecording()
        {
            var device = string.IsNullOrEmpty(_selectedDevice) ? "the default microphone" : _selectedDevice;
            Console.WriteLine($"[Voice] {gameObject.name} records from {device}");
        }

        /// <summary>
        /// A captured frame (not part of the library's API; the example calls it): the samples pass
        /// through every enabled VcInputFilter on this object in component order, then go out
        /// through the MetaVc on this object or a parent unless its input is muted. Nothing is
        /// captured while this component is disabled or inactive. The caller's array is not changed.
        /// </summary>
        public void Capture(float[] samples)
        {
            if (!isActiveAndEnabled || samples == null)
            {
                return;
            }

            var index = _frameIndex++;
            var frame = (float[])samples.Clone();

            foreach (var filter in GetComponents<VcInputFilter>())
            {
                if (filter.enabled)
                {
                    filter.Apply(index, ref frame);
                }
            }

            var metaVc = GetComponentInParent<MetaVc>();
            if (metaVc == null || metaVc.isInputMuted.Value || frame == null)
            {
                return;
            }

            metaVc.Send(frame);
        }
    }
}
