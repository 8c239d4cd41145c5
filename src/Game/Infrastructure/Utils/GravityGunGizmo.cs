/*
 * Draws an editor-only wireframe cone whenever the object is selected, showing where the gun
 * reaches. The cone starts at the look controller's head if one is assigned, otherwise at this
 * object's own transform, and points along that transform's forward axis. It is _range long and
 * _coneAngle wide in total, and a red ray marks its axis.
 */
using UnityEngine;

namespace Game.Infrastructure.Utils
{
    public class GravityGunGizmo : MonoBehaviour
    {
        [SerializeField] private float _range      = 10f;
        [SerializeField] private float _coneAngle  = 45f;
        [SerializeField] private Color _gizmoColor = new Color(0, 1, 1, 0.4f);

        [SerializeField] private Game.Infrastructure.Core.Player.Client.PlayerLookController _lookController;

        private void OnDrawGizmosSelected()
        {
            var head = _lookController != null && _lookController.HeadTransform != null
                ? _lookController.HeadTransform
                : transform;

            Vector3 origin  = head.position;
            Vector3 forward = head.forward;

            Gizmos.color = _gizmoColor;

            float halfAngleRad = (_coneAngle / 2f) * Mathf.Deg2Rad;

            // The rim radius is the range times the tangent of half the angle. For example, with a
            // range of 10 and an angle of 45, half the angle is 22.5°, and 10 × 0.414 gives a
            // radius of about 4.14.
            float coneRad = _range * Mathf.Tan(halfAngleRad);

            // Near a vertical forward, crossing with world up would give an almost zero vector, so
            // world right is used instead.
            Vector3 right = Mathf.Abs(forward.y) > 0.99f ? Vector3.right : Vector3.Cross(forward, Vector3.up).normalized;
            Vector3 up    = Vector3.Cross(forward, right).normalized;

            Vector3 projectedCenter = origin + forward * _range;

            int   segments = 16;

            Vector3 prevPoint = Vector3.zero;
            // The loop runs from 0 to segments inclusive, so the last point lands back on the
            // first and closes the rim.
            for (int i = 0; i <= segments; i++)
            {
                float t     = (float)i / segments * Mathf.PI * 2;
                Vector3 dir = up * Mathf.Cos(t) + right * Mathf.Sin(t);

                Vector3 point = projectedCenter + dir * coneRad;

                if (i > 0)
                {
                    Gizmos.DrawLine(prevPoint, point);
                }

                // This draws spokes at i = 0, 4, 8, 12 and 16, but 16 coincides with 0, so four
                // distinct edges appear.
                if (i % 4 == 0)
                {
                    Gizmos.DrawLine(origin, point);
                }

                prevPoint = point;
            }

            Gizmos.color = Color.red;
            Gizmos.DrawRay(origin, forward * _range);
        }
    }
}
