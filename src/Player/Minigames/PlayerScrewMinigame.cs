/*
 * Client-side minigame in which circling the mouse turns a screw. The server calls
 * TargetStartMinigame, which stores the screw and locks camera look. While the minigame is active,
 * Update moves a point around a unit circle by the mouse delta and sends each clockwise step to
 * the screw's command as a fraction of a full turn. TargetStopMinigame unlocks the camera at once,
 * unless the left button is held; in that case it waits until Update sees the button released.
 * UnlockCamera clears all state and restores look.
 */
using Game.Infrastructure.Core.Items.RepairableItems.Ventilation;
using Game.Infrastructure.Utils;
using Game.Infrastructure.Core.Player.Camera;
using Game.Infrastructure.Core.Player.Client;
using Mirror;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Game.Infrastructure.Core.Player.Minigames
{
    public class PlayerScrewMinigame : NetworkBehaviour
    {
        [SerializeField] private float _sensitivity = 0.001f;
        [SerializeField] private PlayerCamera _playerCamera;
        [SerializeField] private PlayerLookController _playerLookController;

        private VentilationScrew _targetScrew;
        private Vector2 _virtualPos;
        private bool _isMinigameActive;
        private bool _isPendingStop;

        [TargetRpc]
        public void TargetStartMinigame(VentilationScrew screw)
        {
            _targetScrew = screw;
            _isMinigameActive = true;
            _isPendingStop = false;
            // The pointer starts at the top of the unit circle; only the angle it sweeps matters,
            // not where it sits.
            _virtualPos = Vector2.up;
            
            _playerCamera.SetLookInputEnabled(false);
            _playerLookController.SetEnabled(false);
        }

        [TargetRpc]
        public void TargetStopMinigame()
        {
            if (Mouse.current != null && Mouse.current.leftButton.isPressed)
            {
                // Clearing the screw stops progress at once, while the held button keeps the
                // camera locked until Update detects the release.
                _isPendingStop = true;
                _targetScrew = null;
            }
            else
            {
                UnlockCamera();
            }
        }

        [ClientCallback]
        private void Update()
        {
            if (!NetworkClient.active) return;

            if (_isPendingStop)
            {
                if (Mouse.current == null || !Mouse.current.leftButton.isPressed)
                {
                    UnlockCamera();
                }
                return;
            }

            if (!_isMinigameActive || _targetScrew == null) return;
            if (Mouse.current == null) return;

            Vector2 mouseDelta = Mouse.current.delta.ReadValue() * _sensitivity;

            // Skips tiny movements: with the default sensitivity of 0.001, the raw mouse delta
            // must be longer than 10 to pass this 0.01 length threshold.
            if (mouseDelta.sqrMagnitude > 0.0001f)
            {
                Vector2 oldPos = _virtualPos;

                _virtualPos += mouseDelta;
                // Normalizing pulls the point back onto the unit circle, so a mouse motion counts
                // only by how far it turns the point around the centre.
                _virtualPos.Normalize();

                // SignedAngle is positive counterclockwise, so negating it makes clockwise motion
                // positive.
                float angle = -Vector2.SignedAngle(oldPos, _virtualPos);

                if (angle > 0f)
                {
                    // For example, a 90 degree clockwise step sends 0.25; counterclockwise steps
                    // are ignored rather than subtracted.
                    float progress = angle / 360f;
                    _targetScrew.CmdAddProgress(progress);
                }
            }
        }
        
        private void UnlockCamera()
        {
            _isMinigameActive = false;
            _isPendingStop = false;
            _targetScrew = null;
            
            _playerCamera.SetLookInputEnabled(true);
            _playerLookController.SetEnabled(true);
        }
    }
}
