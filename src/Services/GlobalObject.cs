/*
 * Empty MonoBehaviour with no behavior of its own.
 */
using UnityEngine;

namespace Game.Infrastructure.Core.Services
{
    public class GlobalObject : MonoBehaviour
    {
    }
}
