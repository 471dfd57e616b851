// Stand-in for the application platform: the host's dependency container (registrations, constructor injection).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Valnonex.Hosting.Contracts;

namespace Valnonex.Hosting
{
    /// <summary>
    /// Keeps registrations per (service, name). Get returns the current default of that key;
    /// GetAll lists every registration of the service, named ones included. A type that is not
    /// registered but concrete is built through its greediest constructor whose parameters resolve.
    /// </summary>
    public sealed class DependencyContainer : IDependencyContainer, IDependencyResolver
    {
        private sealed class Registration
        {
            public Type Service;
            public string Name;
            public Func<IDependencyResolver, object> Factory;
            public bool Singleton;
            public object Instance;
            public bool HasInstance;
        }

        private readonly object _sync = new object();
        private readonly List<Registration> _all = new List<Registration>();
        private readonly Dictionary<(Type, string), Registration> _defaults = new Dictionary<(Type, string), Registration>();
        [ThreadStatic] private static HashSet<Type> _building;

        public DependencyContainer()
        {
            RegisterInstance<IDependencyContainer>(this);
            RegisterInstance<IDependencyResolver>(this);
        }

        public IEnumerable<(Type Service, string Name)> Registrations
        {
            get { lock (_sync) return _all.Select(r => (r.Service, r.Name)).ToList(); }
        }

        private void Add(Type service, string name, Func<IDependencyResolver, object> factory, bool singleton, bool overwrite)
        {
            var registration = new Registration { Service = service, Name = name ?? string.Empty, Factory = factory, Singleton = singleton };
            lock (_sync)
            {
                _all.Add(registration);
                var key = (service, registration.Name);
                if (overwrite || !_defaults.ContainsKey(key))
                    _defaults[key] = registration;
            }
        }

        public void RegisterType(Type from, Type to, string name = null, bool singleton = false, bool overwrite = true)
            => Add(from, name, r => ((DependencyContainer)r).Build(to), singleton, overwrite);

        public void RegisterType<TFrom, TTo>(bool overwrite = true) where TTo : TFrom => RegisterType(typeof(TFrom), typeof(TTo), null, false, overwrite);
        public void RegisterType<TFrom, TTo>(string name, bool overwrite = true) where TTo : TFrom => RegisterType(typeof(TFrom), typeof(TTo), name, false, overwrite);
        public void RegisterType<TFrom>(Func<IDependencyResolver, TFrom> factory, bool overwrite = true) => Add(typeof(TFrom), null, r => factory(r), false, overwrite);
        public void RegisterType<TFrom>(string name, Func<IDependencyResolver, TFrom> factory, bool overwrite = true) => Add(typeof(TFrom), name, r => factory(r), false, overwrite);
        public void RegisterSingletonType<TFrom, TTo>(bool overwrite = true) where TTo : TFrom => RegisterType(typeof(TFrom), typeof(TTo), null, true, overwrite);
        public void RegisterSingletonType<TFrom, TTo>(string name, bool overwrite = true) where TTo : TFrom => RegisterType(typeof(TFrom), typeof(TTo), name, true, overwrite);
        public void RegisterSingletonType<TFrom>(Func<IDependencyResolver, TFrom> factory, bool overwrite = true) => Add(typeof(TFrom), null, r => factory(r), true, overwrite);
        public void RegisterSingletonType<TFrom>(string name, Func<IDependencyResolver, TFrom> factory, bool overwrite = true) => Add(typeof(TFrom), name, r => factory(r), true, overwrite);
        public void RegisterInstance<TFrom>(TFrom instance, bool overwrite = true) => RegisterInstance(null, instance, overwrite);

        public void RegisterInstance<TFrom>(string name, TFrom instance, bool overwrite = true)
        {
            Add(typeof(TFrom), name, _ => instance, true, overwrite);
            lock (_sync)
            {
                Registration r = _all[_all.Count - 1];
                r.Instance = instance;
                r.HasInstance = true;
            }
        }

        private object Resolve(Registration registration)
        {
            if (!registration.Singleton)
                return registration.Factory(this);
            lock (registration)
            {
                if (!registration.HasInstance)
                {
                    registration.Instance = registration.Factory(this);
                    registration.HasInstance = true;
                }
                return registration.Instance;
            }
        }

        private Registration Find(Type type, string name)
        {
            lock (_sync)
            {
                _defaults.TryGetValue((type, name ?? string.Empty), out Registration r);
                return r;
            }
        }

        public T Get<T>() => (T)Get(typeof(T));
        public T Get<T>(string name) => (T)Get(typeof(T), name);
        public object Get(Type type) => Get(type, null);

        public object Get(Type type, string name)
        {
            Registration r = Find(type, name);
            if (r != null)
                return Resolve(r);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Lazy<>))
            {
                Type inner = type.GetGenericArguments()[0];
                MethodInfo make = typeof(DependencyContainer).GetMethod(nameof(MakeLazy), BindingFlags.NonPublic | BindingFlags.Instance).MakeGenericMethod(inner);
                return make.Invoke(this, new object[] { name });
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                return CastAll(type.GetGenericArguments()[0], GetAll(type.GetGenericArguments()[0]));
            if (!string.IsNullOrEmpty(name) || type.IsAbstract || type.IsInterface || type.IsPrimitive || type == typeof(string))
                throw new InvalidOperationException($"No registration for {type.FullName}{(string.IsNullOrEmpty(name) ? "" : " named " + name)}.");
            return Build(type);
        }

        private Lazy<T> MakeLazy<T>(string name) => new Lazy<T>(() => (T)Get(typeof(T), name));

        private static object CastAll(Type type, IEnumerable<object> items)
        {
            Array array = Array.CreateInstance(type, items.Count());
            int i = 0;
            foreach (object item in items) array.SetValue(item, i++);
            return array;
        }

        public IEnumerable<T> GetAll<T>() => GetAll(typeof(T)).Cast<T>().ToList();

        public IEnumerable<object> GetAll(Type type)
        {
            List<Registration> matches;
            lock (_sync)
            {
                // One instance per (service, name): the key's current default.
                matches = _all.Where(r => r.Service == type).Select(r => _defaults[(r.Service, r.Name)]).Distinct().ToList();
            }
            return matches.Select(Resolve).ToList();
        }

        public IEnumerable<T> TryGetAll<T>()
        {
            try { return GetAll<T>(); }
            catch (Exception) { return Enumerable.Empty<T>(); }
        }

        public bool IsRegistered<T>() => IsRegistered(typeof(T));
        public bool IsRegistered(Type type) => Find(type, null) != null;
        public object Activate(Type type) => Build(type);
        public T Activate<T>() => (T)Build(typeof(T));

        private bool CanResolve(Type type)
        {
            if (Find(type, null) != null || type == typeof(string) || type.IsPrimitive)
                return Find(type, null) != null;
            if (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(Lazy<>) || type.GetGenericTypeDefinition() == typeof(IEnumerable<>)))
                return true;
            return !type.IsAbstract && !type.IsInterface && !type.IsValueType && (_building == null || !_building.Contains(type))
                   && type.GetConstructors().Any(c => c.GetParameters().All(p => p.IsOptional || CanResolve(p.ParameterType)));
        }

        private object Build(Type type)
        {
            if (_building == null) _building = new HashSet<Type>();
            if (!_building.Add(type))
                throw new InvalidOperationException("Circular dependency while building " + type.FullName);
            try
            {
                ConstructorInfo ctor = type.GetConstructors()
                    .OrderByDescending(c => c.GetParameters().Length)
                    .FirstOrDefault(c => c.GetParameters().All(p => p.IsOptional || CanResolve(p.ParameterType)));
                if (ctor == null)
                    throw new InvalidOperationException("No constructor of " + type.FullName + " can be satisfied by the container.");
                object[] args = ctor.GetParameters()
                    .Select(p => !CanResolve(p.ParameterType) && p.IsOptional ? p.DefaultValue : Get(p.ParameterType))
                    .ToArray();
                return ctor.Invoke(args);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
            finally
            {
                _building.Remove(type);
            }
        }
    }
}
