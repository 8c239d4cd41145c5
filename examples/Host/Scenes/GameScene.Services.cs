/*
 * Builds the game scene's services. It creates a respawn point, a quota config made in code, each
 * service as its own networked root object, and the installer used by a SceneContext on one
 * object. NetworkService gives every service a NetworkIdentity before the service component, and
 * returns the component so the installer can take it by field.
 */
using System.Collections.Generic;
using Game.Infrastructure.Core.Quota;
using Game.Infrastructure.Core.Services.GamePlayers;
using Game.Infrastructure.Core.Services.Money;
using Game.Infrastructure.Core.Services.Unlock;
using Game.Infrastructure.Injection;
using Game.Infrastructure.Installers;
using Mirror;
using UnityEngine;

namespace Host.Scenes
{
    public static partial class GameScene
    {
        /// <summary>The scene's services, each a networked object, and the installer that registers them.</summary>
        static partial void BuildServices()
        {
            Transform respawn = Host.Build.Object("RespawnPoint").transform;
            Host.Build.Add<NetworkStartPosition>(respawn.gameObject);

            var quotas = ScriptableObject.CreateInstance<QuotasConfig>();
            // Quota values go through Set by name, so they work whether QuotasConfig declares them
            // as fields or auto-properties.
            Host.Build.Set(quotas, "FirstQuota", 150);
            Host.Build.Set(quotas, "Days", 3);
            Host.Build.Set(quotas, "DepositLoseDelay", 3f);
            Host.Build.Set(quotas, "AfterDeathDelay", 4f);
            // The multiplier curve runs from 100 at time 0 to 600 at time 10.
            Host.Build.Set(quotas, "MultiplierProgression", new AnimationCurve(new Keyframe(0f, 100f), new Keyframe(10f, 600f)));
            Host.Build.Set(quotas, "DollarsPerTicket", 50);

            GameObject context = Host.Build.Object("SceneContext");
            var installer = Host.Build.Add<GameInstaller>(context,
                ("_gamePlayersService", NetworkService<GamePlayersService>()),
                ("_moneyService", NetworkService<MoneyService>()),
                ("_playersLiveController", NetworkService<PlayersLiveController>(("_respawnPosition", respawn))),
                ("_quotaService", NetworkService<QuotaService>(("_config", quotas))),
                ("_shipUnlocksService", NetworkService<ShipUnlocksService>()));
            // The installer is added before SceneContext, whose _installers list holds it as its
            // only entry.
            Host.Build.Add<SceneContext>(context, ("_installers", new List<MonoInstaller> { installer }));
        }

        private static T NetworkService<T>(params (string field, object value)[] fields) where T : NetworkBehaviour
        {
            GameObject service = Host.Build.Object(typeof(T).Name);
            Host.Build.Add<NetworkIdentity>(service);
            return Host.Build.Add<T>(service, fields);
        }
    }
}
