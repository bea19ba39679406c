using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using CommonServiceLocator;

namespace ZalreRen.DI
{
    /// <summary>
    /// CommonServiceLocator adapter over an Autofac container, so ServiceLocator.Current resolves
    /// from the container that AutofacBootstrap builds.
    /// </summary>
    public class AutofacServiceLocator : ServiceLocatorImplBase
    {
        private readonly IComponentContext _container;

        public AutofacServiceLocator(IComponentContext container)
        {
            _container = container ?? throw new ArgumentNullException(nameof(container));
        }

        /// <summary>
        /// A null key resolves the default registration of the type, any other key the registration
        /// named so.
        /// </summary>
        protected override object DoGetInstance(Type serviceType, string key)
        {
            return key == null ? _container.Resolve(serviceType) : _container.ResolveNamed(key, serviceType);
        }

        /// <summary>
        /// Every registration of the type, in registration order; none gives an empty list.
        /// </summary>
        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            var enumerableType = typeof(IEnumerable<>).MakeGenericType(serviceType);
            return ((IEnumerable<object>)_container.Resolve(enumerableType)).ToList();
        }
    }
}
