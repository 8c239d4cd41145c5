/*
 * Fills one row of the player list for a Steam user, showing the persona name, the large avatar, a
 * kick button and a slider for that player's incoming voice volume. Initialize must be called with
 * a decimal SteamID string. It registers an avatar-loaded callback, hides controls as described
 * below and tries to load the avatar at once. If the avatar is not ready, the callback fills it in
 * later. Avatar pixels from Steam are copied into an RGBA texture and flipped vertically before
 * upload.
 */
using System.Collections.Generic;
using Game.Infrastructure.Core.Player;
using Game.Infrastructure.Core.Player.Voice;
using Game.Infrastructure.Core.Services.GamePlayers;
using Game.Infrastructure.Injection;
using Mirror;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace Game.Infrastructure.Core.UI.PlayerList
{
    public class PlayerListElementView : MonoBehaviour
    {
        [SerializeField] private RawImage _avatarImage;
        [SerializeField] private TMPro.TMP_Text _playerName;
        [SerializeField] private Button _kickButton;
        [SerializeField] private Texture2D _defaultAvatar;
        [SerializeField] private Slider _outputVolumeSlider;
        [SerializeField] private RectTransform _outputVolumeContainer;
        [SerializeField] private List<RectTransform> _disableOnHost;

        private string _steamId;
        private CSteamID _cSteamId;
        /// <summary>
        /// Kept in a field so the Steamworks callback object stays referenced for the row's
        /// lifetime.
        /// </summary>
        private Callback<AvatarImageLoaded_t> _avatarImageLoadedCallback;

        private void Start()
        {
            _kickButton.onClick.AddListener(OnKickButtonClicked);
            _outputVolumeSlider.onValueChanged.AddListener(OnOutputVolumeChanged);
        }

        public void Initialize(string steamId)
        {
            _avatarImageLoadedCallback = Callback<AvatarImageLoaded_t>.Create(OnAvatarImageLoaded);
            _steamId = steamId;

            // The _disableOnHost controls stay visible only when this peer is the server and the
            // row belongs to someone else.
            if (!NetworkServer.active || SteamPlayer.Instance.SteamId == _steamId)
            {
                foreach (var rt in _disableOnHost)
                {
                    rt.gameObject.SetActive(false);
                }
            }

            // The local player's own row has no volume slider.
            if (SteamPlayer.Instance.SteamId == _steamId)
            {
                _outputVolumeContainer.gameObject.SetActive(false);
            }

            // ulong.Parse throws if the id is not a decimal number within the 64-bit range.
            _cSteamId = new CSteamID(ulong.Parse(_steamId));

            _playerName.text = SteamFriends.GetFriendPersonaName(_cSteamId);

            LoadFriendAvatar();
        }

        private void OnKickButtonClicked()
        {
            // Kicking goes through a command on the local player object.
            SteamPlayer.Instance.CmdKickPlayer(_steamId);
        }

        private void OnOutputVolumeChanged(float value)
        {
            // Finds the player object by SteamID on every change. If no match is found, the change
            // is ignored.
            var player = ServiceLocator.G.Get<IGameLocalPlayersService>()
                .Players.Find(p => p.SteamId == _steamId);

            if (player == null)
            {
                return;
            }

            if (player.gameObject.TryGetComponent(out PlayerVoiceController voice))
            {
                // The slider value is halved, so a value of 1 sets an incoming volume of 0.5.
                voice.SetIncomingVolume(value / 2);
            }
        }

        private void LoadFriendAvatar()
        {
            var avatarHandle = SteamFriends.GetLargeFriendAvatar(_cSteamId);
            // Handles of 0 or below are skipped. An avatar still loading arrives later through
            // OnAvatarImageLoaded instead.
            if (avatarHandle > 0)
            {
                var texture = GetSteamTexture(avatarHandle);
                if (texture != null)
                    _avatarImage.texture = texture;
            }
        }

        private void OnAvatarImageLoaded(AvatarImageLoaded_t pCallback)
        {
            // The callback fires for any user's avatar, so only this row's id is handled.
            if (pCallback.m_steamID == _cSteamId)
            {
                var texture = GetSteamTexture(pCallback.m_iImage);
                if (texture != null)
                    _avatarImage.texture = texture;
            }
        }

        private Texture2D GetSteamTexture(int imageHandle)
        {
            if (SteamUtils.GetImageSize(imageHandle, out var width, out var height) && width > 0 && height > 0)
            {
                // The buffer holds 4 bytes per RGBA pixel, so a 184 by 184 avatar needs 135,424
                // bytes.
                var buffer = new byte[width * height * 4];
                if (SteamUtils.GetImageRGBA(imageHandle, buffer, buffer.Length))
                {
                    var texture = new Texture2D((int)width, (int)height, TextureFormat.RGBA32, false);
                    texture.LoadRawTextureData(buffer);
                    // Steam delivers rows top-down, while Unity's raw texture data starts at the
                    // bottom row, so the image is flipped before Apply uploads it.
                    FlipTexture(texture);
                    texture.Apply();
                    return texture;
                }
            }

            return null;
        }

        private void FlipTexture(Texture2D texture)
        {
            var pixels = texture.GetPixels32();
            var width = texture.width;
            var height = texture.height;

            // Row y swaps with row height-1-y over the top half. With a height of 4, rows 0 and 3
            // swap, then 1 and 2, and an odd middle row stays in place.
            for (var y = 0; y < height / 2; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    var index1 = y * width + x;
                    var index2 = (height - 1 - y) * width + x;

                    (pixels[index1], pixels[index2]) = (pixels[index2], pixels[index1]);
                }
            }

            texture.SetPixels32(pixels);
        }

        private void OnDestroy()
        {
            _kickButton.onClick.RemoveListener(OnKickButtonClicked);
            _outputVolumeSlider.onValueChanged.RemoveListener(OnOutputVolumeChanged);
        }
    }
}
