using System;
using System.Collections.Generic;
using System.Web.Mvc;

namespace Example
{
    /// <summary>
    /// Hands out the services that were added, and creates concrete types such as controllers and
    /// linkifiers.
    /// </summary>
    public class SiteDependencyResolver : IDependencyResolver
    {
        private readonly IDictionary<Type, object> _services = new Dictionary<Type, object>();

        public void Add<T>(T service)
        {
            _services[typeof(T)] = service;
        }

        public object GetService(Type serviceType)
        {
            object service;
            if (_services.TryGetValue(serviceType, out service))
            {
                return service;
            }
            return serviceType.IsAbstract || serviceType.IsInterface ? null : Activator.CreateInstance(serviceType);
        }

        public IEnumerable<object> GetServices(Type serviceType)
        {
            return new object[0];
        }
    }
}
