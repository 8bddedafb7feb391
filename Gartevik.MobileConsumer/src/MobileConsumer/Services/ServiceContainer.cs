/*
 * Keeps one lazily built instance per registered type. Register stores a factory, replacing any
 * earlier one, and the first Resolve for that type runs it and caches the result for later calls.
 */
using System;
using System.Collections.Generic;

namespace Gartevik.MobileConsumer.Services
{
    public static class ServiceContainer
    {

        static readonly Dictionary<Type, Lazy<object>> services
            = new Dictionary<Type, Lazy<object>>();

        public static void Register<T>(Func<T> function)
        {
            services[typeof(T)] = new Lazy<object>(() => function());
        }

        public static T Resolve<T>()
        {
            return (T)Resolve(typeof(T));
        }

        public static object Resolve(Type type)
        {
            Lazy<object> service;
            if (services.TryGetValue(type, out service))
            {
                return service.Value;
            }

            // Asking for a type that was never registered throws rather than returning null.
            throw new KeyNotFoundException($"BookingItem not found for type '{type}'");
        }

    }
}
