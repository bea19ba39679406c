/*
 * Loads one environment's configuration object and registers it in an Autofac container under an
 * interface.
 */
using Autofac;

namespace Kernel.Configuration
{
    public static class ConfigurationBootstrap
    {
        public static void AddConfiguration<T, TInterface>(this ContainerBuilder container, string environment)
            where T : class, TInterface
        {
            var conf = ConfigurationLoader.LoadConfiguration<T>(environment);
            // Loading happens once, at registration, so every resolve returns that same object.
            container.Register<TInterface>(ctx => conf).SingleInstance();
        }
    }
}
