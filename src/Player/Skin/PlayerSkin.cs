/*
 * Applies a networked skin choice to a player model. The local player reads its SkinData from the
 * service locator and sends it to the server, which stores the data in a SyncVar. Clients call
 * SetSkin at start and again from the hook on each change. SetSkin enables the chosen head and
 * recolors the renderers by shifting texture offsets through MaterialPropertyBlocks, which leaves
 * the shared materials unedited.
 */
using System;
using System.Collections.Generic;
using Game.Infrastructure.Core.Lobby.SkinCustomization;
using Game.Infrastructure.Injection;
using Game.Infrastructure.Utils;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Player.Skin
{
    public class PlayerSkin : NetworkBehaviour
    {
        /// <summary>
        /// Caches the property ID of the scale-and-offset vector for the _BaseMap texture, which
        /// avoids a string lookup on every call.
        /// </summary>
        private static readonly int MainTextSt = Shader.PropertyToID("_BaseMap_ST");

        /// <summary>
        /// Each entry pairs a head object with the renderers that receive the head color.
        /// </summary>
        [SerializeField] private List<SerializedPair<GameObject, List<Renderer>>> _heads;
        [SerializeField] private List<Renderer> _body;

        private GameObject _selectedHead;

        [SyncVar(hook = nameof(OnSkinDataChanged))]
        private SkinData _skinData;

        public override void OnStartLocalPlayer()
        {
            Initialize();
        }

        /// <summary>
        /// Applies the value already synced at spawn, so an existing skin shows without waiting for
        /// a change.
        /// </summary>
        public override void OnStartClient()
        {
            SetSkin(_skinData);
        }

        private void Initialize()
        {
            var skinService = ServiceLocator.G.Get<ISkinCustomizationService>();

            // Runs only for the local player. The command carries the data to the server, and the
            // server writes the SyncVar that all clients receive.
            CmdSetSkinData(skinService.GetSkinData());
        }

        [Command]
        private void CmdSetSkinData(SkinData skinData)
        {
            _skinData = skinData;
        }

        private void SetSkin(SkinData skinData)
        {
            var selectedHeadIndex = 0;
            // A negative or out-of-range head index falls back to the first head. If _heads is
            // empty, the lookup below throws.
            if (skinData.Head >= 0 && skinData.Head < _heads.Count)
            {
                selectedHeadIndex = skinData.Head;
            }

            _selectedHead = _heads[selectedHeadIndex].Key;

            // Enables the selected head and disables every other head.
            _heads.ForEach(h => h.Key.gameObject.SetActive(_selectedHead == h.Key));

            foreach (var headCloth in _heads[selectedHeadIndex].Value)
            {
                var materialPropertyBlock = new MaterialPropertyBlock();
                // Reads the renderer's existing block first, so any other per-renderer overrides
                // are kept when the block is set again.
                headCloth.GetPropertyBlock(materialPropertyBlock);

                // Shifts the texture to pick a colour cell. For HeadColor 5 the x offset is 1.25 %
                // 1 = 0.25, and the y offset is 0.25 + 0.25 * FloorToInt(1.25) = 0.5.
                materialPropertyBlock.SetVector(MainTextSt,
                    new Vector4(1f, 1f, 0.25f * skinData.HeadColor % 1f,
                        0.25f + 0.25f * Mathf.FloorToInt(skinData.HeadColor * 0.25f)));

                headCloth.SetPropertyBlock(materialPropertyBlock);
            }

            foreach (var bodyCloth in _body)
            {
                var materialPropertyBlock = new MaterialPropertyBlock();
                bodyCloth.GetPropertyBlock(materialPropertyBlock);

                // The body uses the same cell formula. For example, a BodyColorMain of 2 gives an
                // x offset of 0.5 and a y offset of 0.25 + 0.25 * 0 = 0.25.
                materialPropertyBlock.SetVector(MainTextSt,
                    new Vector4(1f, 1f, 0.25f * _skinData.BodyColorMain % 1f,
                        0.25f + 0.25f * Mathf.FloorToInt(_skinData.BodyColorMain * 0.25f)));

                bodyCloth.SetPropertyBlock(materialPropertyBlock);
            }
        }

        /// <summary>
        /// Mirror passes the previous value first. It is unused here because the whole skin is
        /// rebuilt from the new data.
        /// </summary>
        private void OnSkinDataChanged(SkinData _, SkinData skinData)
        {
            SetSkin(skinData);
        }
    }
}
