// Stand-in for the engine's objects and components (UnityEngine).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
    }

    public class Component : Object
    {
        internal bool Awoken { get; set; }

        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }
    }

    public class Transform : Component
    {
        public Transform parent { get; set; }
    }

    public class MonoBehaviour : Component
    {
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// No Awake or OnEnable is sent here; Unity sends both when it creates the instance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    /// <summary>
    /// A component added to an active object gets Awake and OnEnable at once, else on SetActive(true).
    /// </summary>
    public class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Deactivating only clears the flag here; Unity also sends OnDisable to each enabled
        /// component.
        /// </summary>
        public void SetActive(bool value)
        {
            if (value && !activeSelf)
            {
                activeSelf = true;
                foreach (var component in _components.ToArray())
                {
                    Enable(component);
                }
            }
            activeSelf = value;
        }

        private Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!_components.Any(require.RequiredComponent.IsInstanceOfType))
                {
                    AddComponent(require.RequiredComponent);
                }
            }

            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            _components.Add(component);
            if (activeSelf)
            {
                Enable(component);
            }
            return component;
        }

        /// <summary>
        /// Only Awake and OnEnable are sent here; Unity also sends Start before the component's
        /// first Update.
        /// </summary>
        private static void Enable(Component component)
        {
            if (!component.Awoken)
            {
                component.Awoken = true;
                SendMessage(component, "Awake");
            }
            SendMessage(component, "OnEnable");
        }

        private static void SendMessage(Component component, string message)
        {
            for (var type = component.GetType(); type != typeof(Component); type = type.BaseType)
            {
                var method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                if (method != null)
                {
                    try
                    {
                        method.Invoke(component, null);
                    }
                    catch (TargetInvocationException exception)
                    {
                        Debug.LogException(exception.InnerException);
                    }
                    return;
                }
            }
        }
    }
}
