/*
 * A plain service locator: the host registers one instance per service type at start-up, and
 * callers fetch it by that type. An unregistered type gives null (default).
 */
using System;
using System.Collections.Generic;

namespace BELVOVEX.Tools.Infrastructure
{
    public static class Services
    {
        private static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public static void Register<T>(T service)
        {
            lock (services)
            {
                services[typeof(T)] = service;
            }
        }

        public static T GetService<T>()
        {
            lock (services)
            {
                return services.TryGetValue(typeof(T), out var service) ? (T)service : default;
            }
        }
    }
}
