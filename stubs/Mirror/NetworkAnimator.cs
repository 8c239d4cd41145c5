// Stand-in for Mirror's NetworkAnimator: triggers set through it reach the Animator (the host's is the synced one).
using UnityEngine;

namespace Mirror
{
    public class NetworkAnimator : NetworkBehaviour
    {
        public Animator animator;

        public void SetTrigger(string triggerName) => animator.SetTrigger(triggerName);

        public void SetTrigger(int hash) => animator.SetTrigger(hash);
    }
}
