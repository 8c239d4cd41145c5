/*
 * Shows the quota on clients through a Mirror sync variable: the server copies it from the quota
 * service at start and on each NewQuota event, and the hook redraws the text.
 */
using Game.Infrastructure.Core.Quota;
using Game.Infrastructure.Injection.ServiceLocator;
using Mirror;
using TMPro;
using UnityEngine;

namespace Game.Infrastructure.Core.UI.Ship
{
    public class QuotaView : NetworkBehaviour
    {
        [SerializeField] private TMP_Text _quotaText;
        
        private IQuotaService _quotaService;
        
        [SyncVar(hook = nameof(OnQuotaChanged))]
        private int _quota;

        
        public override void OnStartServer()
        {
            _quotaService = G.Get<IQuotaService>();
            
            _quotaService.NewQuota += SetQuota;
            
            SetQuota();
        }

        public override void OnStopServer() => 
            _quotaService.NewQuota -= SetQuota;
        
        /// <summary>
        /// Draws the value present when the client starts; the 0 only fills the unused old-value
        /// argument.
        /// </summary>
        public override void OnStartClient() => 
            OnQuotaChanged(0, _quota);
        

        [Server]
        private void SetQuota() => 
            _quota = _quotaService.CurrentQuota;

        /// <summary>
        /// A quota of 1200 shows as "1200$".
        /// </summary>
        private void OnQuotaChanged(int _, int currentQuota) => 
            _quotaText.text = $"{currentQuota}$";
    }
}
