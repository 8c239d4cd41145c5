/*
 * Shows a player's name above them, but only for remote players. Setup hides the canvas object for
 * the local player, and LateUpdate then skips all work for that player. For remote players, each
 * frame hides the label beyond _showDistance. Within that range, it turns the label to match the
 * camera's facing and fades the text in as the camera gets closer.
 */
using TMPro;
using UnityEngine;

namespace Game.Infrastructure.Core.Player.PlayerName
{
    public class PlayerNameDisplay : MonoBehaviour
    {
        [SerializeField] private TMP_Text _nameText;
        [SerializeField] private GameObject _canvas;

        [SerializeField] private float _showDistance = 20f;
        /// <summary>
        /// Sets the fraction of _showDistance at which the text becomes fully opaque. With values
        /// of 20 and 0.3, the alpha reaches 1 at 6 units or closer.
        /// </summary>
        [SerializeField, Range(0, 1f)] private float _maxAlphaDistancePercent = 0.3f;
        
        private UnityEngine.Camera _mainCamera;
        private bool _isLocalPlayer;

        public void Setup(bool isLocalPlayer)
        {
            _isLocalPlayer = isLocalPlayer;

            if (_isLocalPlayer)
            {
                _canvas.SetActive(false);
            }
        }

        public void UpdateName(string newName)
        {
            _nameText.text = newName;
        }

        private void LateUpdate()
        {
            if (_isLocalPlayer)
            {
                return;
            }

            // Camera.main is cached once found and looked up again each frame until one exists, so
            // no label updates while there is no main camera.
            if (_mainCamera == null)
            {
                _mainCamera = UnityEngine.Camera.main;
                if (_mainCamera == null)
                {
                    return;
                }
            }

            var distance = Vector3.Distance(_mainCamera.transform.position, _canvas.transform.position);

            if (distance <= _showDistance)
            {
                if (!_canvas.activeSelf)
                {
                    _canvas.SetActive(true);
                }

                // Copies the camera's forward direction instead of pointing the label at the
                // camera, so every label stays parallel to the view plane.
                _canvas.transform.forward = _mainCamera.transform.forward;

                // The interpolation runs from the far edge to the near threshold. With the
                // defaults, a distance of 20 gives alpha 0, a distance of 13 gives (13-20)/(6-20)
                // = 0.5, and any distance of 6 or less clamps to 1.
                var normalizedDistance = Mathf.InverseLerp(_showDistance, _showDistance * _maxAlphaDistancePercent, distance);
                var color = _nameText.color;
                color.a = normalizedDistance;
                _nameText.color = color;
            }
            else
            {
                if (_canvas.activeSelf)
                {
                    _canvas.SetActive(false);
                }
            }
        }
    }
}
