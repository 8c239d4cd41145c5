/*
 * A marker attribute with no members, allowed once per field.
 */
using UnityEngine;

namespace Game.Infrastructure.Utils
{
    [System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = false)]
    public class SubclassSelectorAttribute : PropertyAttribute
    {
    }
}
