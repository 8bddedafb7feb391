// Stand-in for the TinyIoC container (its source file is not in the repo and it is not served): the
// members Gartevik calls, handing on to the served Unity container, which builds each type through its
// constructor and resolves the constructor's parameters.
using System;
using System.Collections.Generic;
using Unity;
using Unity.Lifetime;

namespace TinyIoC
{
    /// <summary>
    /// Thrown when a type can't be resolved.
    /// </summary>
    public class TinyIoCResolutionException : Exception
    {
        public TinyIoCResolutionException(Type type, Exception innerException = null)
            : base("Unable to resolve type: " + type?.FullName, innerException)
        {
        }
    }

    /// <summary>
    /// Registrations and resolution. A mapping from an interface or abstract class gives one shared
    /// instance; a concrete type gives a new instance per resolve unless AsSingleton is chosen.
    /// Unregistered concrete types are still built on resolve.
    /// </summary>
    public sealed class TinyIoCContainer : IDisposable
    {
        #region Registration options

        /// <summary>
        /// Returned by Register, to change how the registration's instances live.
        /// </summary>
        public sealed class RegisterOptions
        {
            readonly TinyIoCContainer _container;
            readonly Type _registerType;
            readonly Type _implementationType;

            internal RegisterOptions(TinyIoCContainer container, Type registerType, Type implementationType)
            {
                _container = container;
                _registerType = registerType;
                _implementationType = implementationType;
            }

            /// <summary>
            /// One instance for every resolve.
            /// </summary>
            public RegisterOptions AsSingleton()
            {
                _container.RegisterInternal(_registerType, _implementationType, true);
                return this;
            }

            /// <summary>
            /// A new instance for every resolve.
            /// </summary>
            public RegisterOptions AsMultiInstance()
            {
                _container.RegisterInternal(_registerType, _implementationType, false);
                return this;
            }
        }

        #endregion

        #region Fields

        readonly IUnityContainer _unity = new UnityContainer();
        readonly Dictionary<Type, Type> _registrations = new Dictionary<Type, Type>();
        readonly object _lock = new object();

        #endregion

        #region Register

        /// <summary>
        /// Registers a concrete type as itself.
        /// </summary>
        public RegisterOptions Register(Type registerType)
        {
            return Register(registerType, registerType);
        }

        /// <summary>
        /// Registers registerType to be built as implementationType.
        /// </summary>
        public RegisterOptions Register(Type registerType, Type implementationType)
        {
            if (registerType == null)
            {
                throw new ArgumentNullException(nameof(registerType));
            }
            if (implementationType == null)
            {
                throw new ArgumentNullException(nameof(implementationType));
            }
            if (!registerType.IsAssignableFrom(implementationType) || implementationType.IsAbstract || implementationType.IsInterface)
            {
                throw new ArgumentException(implementationType.FullName + " can't be registered as " + registerType.FullName);
            }

            var singleton = registerType.IsInterface || registerType.IsAbstract;
            RegisterInternal(registerType, implementationType, singleton);
            return new RegisterOptions(this, registerType, implementationType);
        }

        public RegisterOptions Register<TRegister>() where TRegister : class
        {
            return Register(typeof(TRegister));
        }

        public RegisterOptions Register<TRegister, TImplementation>() where TRegister : class where TImplementation : class, TRegister
        {
            return Register(typeof(TRegister), typeof(TImplementation));
        }

        /// <summary>
        /// Registers an existing instance, handed out on every resolve.
        /// </summary>
        public RegisterOptions Register<TRegister>(TRegister instance) where TRegister : class
        {
            lock (_lock)
            {
                _registrations[typeof(TRegister)] = instance.GetType();
                _unity.RegisterInstance(typeof(TRegister), null, instance, new ContainerControlledLifetimeManager());
            }
            return new RegisterOptions(this, typeof(TRegister), instance.GetType());
        }

        /// <summary>
        /// Removes a registration; the next resolve of a concrete type builds a new instance. Returns
        /// false when the type was not registered.
        /// </summary>
        public bool Unregister(Type registerType)
        {
            lock (_lock)
            {
                if (!_registrations.Remove(registerType))
                {
                    return false;
                }

                if (registerType.IsInterface || registerType.IsAbstract)
                {
                    _unity.RegisterFactory(registerType, null, (c, t, n) => throw new TinyIoCResolutionException(registerType), null);
                }
                else
                {
                    _unity.RegisterType(registerType, registerType, null, new TransientLifetimeManager());
                }
                return true;
            }
        }

        public bool Unregister<TRegister>() where TRegister : class
        {
            return Unregister(typeof(TRegister));
        }

        public bool CanResolve(Type type)
        {
            lock (_lock)
            {
                return _registrations.ContainsKey(type) || (!type.IsInterface && !type.IsAbstract);
            }
        }

        void RegisterInternal(Type registerType, Type implementationType, bool singleton)
        {
            lock (_lock)
            {
                _registrations[registerType] = implementationType;
                ITypeLifetimeManager lifetime = singleton ? (ITypeLifetimeManager)new ContainerControlledLifetimeManager() : new TransientLifetimeManager();
                _unity.RegisterType(registerType, implementationType, null, lifetime);
            }
        }

        #endregion

        #region Resolve

        /// <summary>
        /// Builds or returns the instance registered for the type.
        /// </summary>
        public object Resolve(Type resolveType)
        {
            if (resolveType == null)
            {
                throw new ArgumentNullException(nameof(resolveType));
            }

            try
            {
                return _unity.Resolve(resolveType, null);
            }
            catch (TinyIoCResolutionException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new TinyIoCResolutionException(resolveType, ex);
            }
        }

        public TResolve Resolve<TResolve>() where TResolve : class
        {
            return (TResolve)Resolve(typeof(TResolve));
        }

        #endregion

        public void Dispose()
        {
            _unity.Dispose();
        }
    }
}
