/*
 * Extension methods that let any object write to the Unity console under its type name. Log,
 * LogWarning and LogError differ only in colour, since each passes to LogWithColor, and that
 * always calls Debug.Log. The Target variants forward directly to them.
 */
using System.Diagnostics;
using Debug = UnityEngine.Debug;

using HideInCallstackAttribute = UnityEngine.HideInCallstackAttribute;

namespace Game.Infrastructure.Utils
{
    public static class LoggerExtension
    {
        [HideInCallstack]
        public static void Log(this object obj, params object[] message)
        {
            LogWithColor(obj, "#4CAF50", message);
        }

        [HideInCallstack]
        public static void LogError(this object obj, params object[] message)
        {
            LogWithColor(obj, "#F44336", message);
        }

        [HideInCallstack]
        public static void LogWarning(this object obj, params object[] message)
        {
            LogWithColor(obj, "#FFEB3B", message);
        }

        [HideInCallstack]
        [Mirror.TargetRpc]
        public static void TargetLog(this object obj, params object[] message)
        {
            Log(obj, message);
        }

        [HideInCallstack]
        [Mirror.TargetRpc]
        public static void TargetLogWarning(this object obj, params object[] message)
        {
            LogWarning(obj, message);
        }

        [HideInCallstack]
        [Mirror.TargetRpc]
        public static void TargetLogError(this object obj, params object[] message)
        {
            LogError(obj, message);
        }

        [HideInCallstack]
        public static void LogWithColor(this object obj, string color, params object[] message)
        {
            var messageString = string.Empty;
            // The prefix uses the short type name, so obj must not be null, or GetType throws.
            messageString += "<color=" + color + ">[" + obj.GetType().Name + "]</color>: ";

            // The parts are joined with no separator, and a null part formats as an empty string.
            foreach (var m in message)
            {
                messageString += string.Format("{0}", m);
            }

            // The footer repeats the namespace-qualified type name after a blank line.
            messageString += $"\n\r\n<color={color}>[{obj.GetType()}]</color>";

            Debug.Log(messageString);
        }
    }
}
