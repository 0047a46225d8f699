// Stand-in for SRF's service locator: creates each default service once and hands it out.
using System;
using System.Collections.Generic;
using SRDebugger.Services;

namespace SRF.Service
{
    public static class SRServiceManager
    {
        static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();
        /// <summary>
        /// SRF finds service types by attribute; here only these two can be created, and any other
        /// type gives null.
        /// </summary>
        static readonly Dictionary<Type, Func<object>> defaults = new Dictionary<Type, Func<object>>
        {
            { typeof(IDebugService), () => new DebugService() },
            { typeof(IConsoleService), () => new ConsoleService() }
        };

        public static T GetService<T>() where T : class
        {
            if (!services.TryGetValue(typeof(T), out var service) && defaults.TryGetValue(typeof(T), out var create))
                services[typeof(T)] = service = create();
            return (T)service;
        }
    }
}
