// Replacement for Zenject: a small dependency injection container.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    /// <summary>
    /// AsSingle shares one instance per concrete type among all its bindings.
    /// </summary>
    public class DiContainer
    {
        private readonly List<Binding> _bindings = new List<Binding>();
        private readonly Dictionary<Type, object> _singles = new Dictionary<Type, object>();

        public DiContainer()
        {
            BindInstance(this);
        }

        public Binding Bind<T>() => Add(new Binding { Contracts = new[] { typeof(T) }, Concrete = typeof(T) });

        public Binding BindInterfacesTo<T>() => Add(new Binding { Contracts = typeof(T).GetInterfaces(), Concrete = typeof(T) });

        public Binding BindInterfacesAndSelfTo<T>() => Add(new Binding { Contracts = typeof(T).GetInterfaces().Append(typeof(T)).ToArray(), Concrete = typeof(T) });

        public Binding BindInstance<T>(T instance) => Add(new Binding { Contracts = new[] { typeof(T) }, Instance = instance });

        public T Resolve<T>() => (T)Resolve(typeof(T), null);

        /// <summary>
        /// Every binding of T that has no WhenInjectedInto condition.
        /// </summary>
        public List<T> ResolveAll<T>() => _bindings.Where(binding => binding.Contracts.Contains(typeof(T)) && binding.Target == null).Select(binding => (T)Provide(binding)).ToList();

        public void ResolveRoots()
        {
            foreach (var binding in _bindings.Where(binding => binding.IsNonLazy).ToList())
            {
                Provide(binding);
            }
        }

        /// <summary>
        /// Only fields get values here; Zenject also fills [Inject] properties and calls [Inject]
        /// methods.
        /// </summary>
        public void Inject(object instance)
        {
            for (var type = instance.GetType(); type != null; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var inject = field.GetCustomAttribute<InjectAttribute>();
                    if (inject != null && (!inject.Optional || Find(field.FieldType, instance.GetType()) != null))
                    {
                        field.SetValue(instance, Resolve(field.FieldType, instance.GetType()));
                    }
                }
            }
        }

        private Binding Add(Binding binding)
        {
            _bindings.Add(binding);
            return binding;
        }

        private Binding Find(Type contract, Type target) =>
            _bindings.FirstOrDefault(binding => binding.Contracts.Contains(contract) && (binding.Target == null || (target != null && binding.Target.IsAssignableFrom(target))));

        private object Provide(Binding binding)
        {
            if (binding.Concrete == null)
            {
                return binding.Instance;
            }
            if (!binding.IsSingle)
            {
                return Instantiate(binding.Concrete);
            }
            if (!_singles.TryGetValue(binding.Concrete, out var instance))
            {
                instance = Instantiate(binding.Concrete);
                _singles[binding.Concrete] = instance;
            }
            return instance;
        }

        private object Instantiate(Type type)
        {
            var constructor = type.GetConstructors().OrderByDescending(candidate => candidate.GetParameters().Length).First();
            var instance = constructor.Invoke(constructor.GetParameters().Select(parameter => Resolve(parameter.ParameterType, type)).ToArray());
            Inject(instance);
            return instance;
        }

        /// <summary>
        /// The first matching binding wins, and later ones for the same contract are ignored;
        /// Zenject throws when several bindings match a single resolve, and it throws
        /// ZenjectException rather than InvalidOperationException when none matches.
        /// </summary>
        private object Resolve(Type contract, Type target) =>
            Provide(Find(contract, target) ?? throw new InvalidOperationException($"Nothing is bound to {contract} for {target}."));
    }

    public class Binding
    {
        internal Type[] Contracts { get; set; }
        internal Type Concrete { get; set; }
        internal object Instance { get; set; }
        internal Type Target { get; set; }
        internal bool IsSingle { get; set; }
        internal bool IsNonLazy { get; set; }

        public Binding To<T>()
        {
            Concrete = typeof(T);
            return this;
        }

        public Binding AsSingle()
        {
            IsSingle = true;
            return this;
        }

        public Binding WhenInjectedInto<T>()
        {
            Target = typeof(T);
            return this;
        }

        public Binding NonLazy()
        {
            IsNonLazy = true;
            return this;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class InjectAttribute : Attribute
    {
        public bool Optional { get; set; }
    }

    public interface IInitializable
    {
        void Initialize();
    }

    public abstract class ScriptableObjectInstaller<TDerived> : ScriptableObject where TDerived : ScriptableObjectInstaller<TDerived>
    {
        [Inject] private DiContainer _container;

        protected DiContainer Container => _container;

        public abstract void InstallBindings();
    }
}
