// Stands in for the engine's UnityEngine assembly: only what the mod uses.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>The engine's log, written to the console.</summary>
    public static class Debug
    {
        public static void LogWarning(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public static class Mathf
    {
        public static float Min(float a, float b)
        {
            return a < b ? a : b;
        }
    }

    /// <summary>An object in the scene that holds components.</summary>
    public class GameObject
    {
        internal readonly List<Component> components = new List<Component>();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }
    }

    /// <summary>A part of a GameObject.</summary>
    public class Component
    {
        public GameObject gameObject;

        /// <summary>The component of type T (or derived) on the same GameObject, else null.</summary>
        public T GetComponent<T>() where T : Component
        {
            return gameObject.components.OfType<T>().FirstOrDefault();
        }
    }

    public class MonoBehaviour : Component
    {
    }
}
