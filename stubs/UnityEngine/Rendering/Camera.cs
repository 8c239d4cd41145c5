// Stand-in for Unity's Camera: the main camera lookup.
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// The first enabled camera on an active object tagged MainCamera; failing that, the first
        /// enabled camera on an active object; null when there is none.
        /// </summary>
        public static Camera main
        {
            get
            {
                Camera[] cameras = FindObjectsByType<Camera>(FindObjectsSortMode.None)
                    .Where(c => c.enabled)
                    .ToArray();

                return cameras.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cameras.FirstOrDefault();
            }
        }
    }
}
