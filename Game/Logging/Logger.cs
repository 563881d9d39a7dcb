/*
 * Writes ILog messages to the Unity console, prefixing categorized info with its category name, as
 * in "[Data] loaded".
 */
using UnityEngine;

namespace SongsOfConquest
{
    public class Logger : ILog
    {
        public void Info(string message)
        {
            Debug.Log(message);
        }

        public void Info(string message, LogCategory category)
        {
            Debug.Log($"[{category}] {message}");
        }

        public void Warning(string message)
        {
            Debug.LogWarning(message);
        }
    }
}
