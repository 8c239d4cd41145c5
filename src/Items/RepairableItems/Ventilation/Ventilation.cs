/*
 * Repairable that, on server start, spawns one screw per anchor, links each screw back through
 * Setup and keeps them in a synced list. CheckAllScrews completes the repair through the base
 * Repair only when every screw reports repaired. Repair therefore depends on the screws' state
 * rather than on any single item use.
 */
using System;
using System.Collections.Generic;
using Game.Infrastructure.Core.Interactions.World;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using Random = System.Random;

namespace Game.Infrastructure.Core.Items.RepairableItems.Ventilation
{
    public class Ventilation : BaseRepairableItem
    {
        [SerializeField] private VentilationScrew _screwPrefab;
        [SerializeField] private List<Transform> _screwAnchors; 
            
        public readonly SyncList<VentilationScrew> SpawnedScrews = new();

        public override void OnStartServer()
        {
            // The base call runs first, so the money service is set before any screw could lead to
            // CheckAllScrews paying out.
            base.OnStartServer();
            SpawnScrews();
        }

        [Server]
        private void SpawnScrews()
        {
            foreach (Transform screwAnchor in _screwAnchors)
            {
                VentilationScrew screw = Instantiate(_screwPrefab, screwAnchor.position, screwAnchor.rotation);
                
                screw.Setup(this);
                
                // Placed in this object's scene before Spawn, so the screw lives alongside the
                // ventilation.
                SceneManager.MoveGameObjectToScene(screw.gameObject, gameObject.scene);
                
                NetworkServer.Spawn(screw.gameObject);
                SpawnedScrews.Add(screw);   
            }
        }

        [Server]
        public void CheckAllScrews()
        {
            if (IsRepaired) return;
            
            foreach (VentilationScrew screw in SpawnedScrews)
            {
                // Any unrepaired screw stops the check. With no screws at all, the loop passes and
                // the repair completes at once.
                if(screw.IsRepaired == false) return;
            }
            
            base.Repair();
        }
    }
}
