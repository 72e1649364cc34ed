/*
 * Loads and caches one agent data provider chosen by configuration. GetDataProvider reads the
 * Transport and ClientType app settings and asks GetDataProviderByName to load "<Transport>.dll"
 * and instantiate its first IAgentDataProvider type. It then sets the client type and validates or
 * repairs the provider, and later calls return the cached instance. Any failure is logged and
 * rethrown, and Shutdown closes whatever is cached.
 */
using System;
using System.Reflection;
using System.IO;
using DataProvider.Core;
using System.Configuration;
using log4net;
using System.Linq;

namespace PolicyExecutionEngine.DataProvider
{
    public class DataProviderFactory
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        /// <summary>
        /// This cache is shared by GetDataProvider and Shutdown. Null means nothing has been loaded
        /// yet or the last load failed.
        /// </summary>
        static IAgentDataProvider dataProvider = null;

        public static IAgentDataProvider GetDataProvider()
        {
            try
            {
                
                // The cache is set before validation and cleared if loading throws, so the next
                // call retries instead of returning an unvalidated instance.
                if (dataProvider == null)
                {
                    string dataProviderName = ConfigurationManager.AppSettings["Transport"];
                    string clientType = ConfigurationManager.AppSettings["ClientType"];

                    dataProvider = GetDataProviderByName(dataProviderName);

                    if (dataProvider != null)
                    {
                        DataProviderClientType outputClientType;

                        // A missing or unrecognized ClientType setting falls back to Agent; an
                        // absent setting is null and fails TryParse.
                        if (!Enum.TryParse(clientType, out outputClientType))
                        {
                            outputClientType = DataProviderClientType.Agent;
                        }

                        dataProvider.SetDataProviderClientType(outputClientType);

                        // A provider that fails validation gets one repair attempt. If that
                        // attempt also fails, the throw goes through the catch below, which clears
                        // the cache.
                        if (!dataProvider.ValidateAgentProvider())
                        {
                            if (!dataProvider.RepairDataProvider())
                            {
                                throw new Exception("Could not repair data provider");
                            }
                        }

                        return dataProvider;
                    }
                    else
                    {
                        throw new Exception("No Data Provider matches the setting");
                    }
                }
                else
                {
                    return dataProvider;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from GetDataProviderByName are logged here too, then rethrown
                // unchanged.
                log.Error("Could not load data provider", ex);
                dataProvider = null;
                throw;
            }
        }

        /// <summary>
        /// Closes the cached provider if one is loaded. The field stays set afterwards.
        /// </summary>
        public static void Shutdown()
        {
            if (dataProvider != null)
            {
                dataProvider.Close();
            }
        }

        public static IAgentDataProvider GetDataProviderByName(string dataProviderName)
        {
            // The provider assembly is expected next to this one: Transport "Http" resolves to
            // Http.dll in the executing assembly's folder.
            string loc = Assembly.GetExecutingAssembly().Location;
            string assemblyName = string.Format("{0}.dll", dataProviderName);

            string combinedPath = Path.Combine(Path.GetDirectoryName(loc), assemblyName);

            log.InfoFormat("Loading DataProvider located at {0}", combinedPath);

            if (File.Exists(combinedPath))
            {
                try
                {
                    Assembly ass = Assembly.LoadFile(combinedPath);

                    if (ValidateDataProviderAssembly(ass))
                    {
                        // Only the first type assignable to IAgentDataProvider is used, in the
                        // order GetTypes returns them.
                        Type type = ass.GetTypes().Where(t => typeof(IAgentDataProvider).IsAssignableFrom(t)).FirstOrDefault();

                        if (type != null)
                        {
                            // A public static Instance property serves as the accessor for a
                            // shared instance. Without it, the type needs a public parameterless
                            // constructor for Activator.CreateInstance.
                            PropertyInfo instanceProp = type.GetProperty("Instance", BindingFlags.Static | BindingFlags.Public);

                            IAgentDataProvider pol = null;

                            if (instanceProp == null)
                            {
                                pol = (IAgentDataProvider)Activator.CreateInstance(type);
                            }
                            else
                            {
                                pol = (IAgentDataProvider)instanceProp.GetValue(null);
                            }

                            return pol;
                        }
                        else
                        {
                            throw new Exception("Specified Assembly has not data providers");
                        }
                    }
                    else
                    {
                        throw new Exception("Specified Assembly is not a valid data provider assembly");
                    }

                }
                catch (ReflectionTypeLoadException ex)
                {
                    // GetTypes throws this when some types cannot load. Each loader error is
                    // logged separately before the exception is rethrown.
                    if (ex.LoaderExceptions.Count() > 0)
                    {
                        log.Error("Problem loading assembly. Failed with the following loader Exceptions");

                        foreach (Exception lex in ex.LoaderExceptions)
                        {
                            log.Error("Loader exception", lex);
                        }
                    }
                    else
                    {
                        log.Error("Problem loading assembly", ex);
                    }

                    throw;
                }
            }
            else
            {
                throw new Exception("Dataprovider Assembly does not exist");
            }
        }

        private static bool ValidateDataProviderAssembly(Assembly ass)
        {
            return true;
        }
    }
}
