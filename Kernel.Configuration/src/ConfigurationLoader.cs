/*
 * Reads an environment-specific JSON settings file embedded in the configuration type's assembly
 * and deserializes it into that type.
 */
using System.Reflection;
using System.IO;
using Newtonsoft.Json;

namespace Kernel.Configuration
{
    public class ConfigurationLoader
    {
        public static T LoadConfiguration<T>(string environment)
        where T : class
        {
            var configurationAssembly = typeof(T).Assembly;
            // For assembly Shop and environment Prod, the resource name is
            // Shop.Configuration.appsettings.Prod.json.
            var fileName = configurationAssembly.GetName().Name + ".Configuration.appsettings." + environment + ".json";
            string configurationString;
            // A missing resource gives a null stream, which the StreamReader constructor rejects
            // with an exception.
            using (StreamReader reader = new StreamReader(configurationAssembly.GetManifestResourceStream(fileName)))
            {
                configurationString = reader.ReadToEnd();
            }

            T configuration = JsonConvert.DeserializeObject<T>(configurationString);

            return configuration;
        }
    }
}
