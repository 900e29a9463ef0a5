/*
 * Builds a table from command type to router entry by reading every XML file in the router
 * directory at construction. Each listed class is instantiated to ask which command types it
 * handles. Every lookup creates a fresh router instance from the stored entry, so routers are not
 * shared between commands. Bad files and classes that fail to load are logged and skipped rather
 * than stopping the load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using Commands.Public;
using Commands.Service.XML;

namespace Commands.Service
{
    public class RouterLoader : IRouterLoader
    {
        /// <summary>
        /// Filled only by Load; when two routers claim one type, the entry processed last wins.
        /// </summary>
        Dictionary<string, RouterXML> _commandTypesToRouters = new Dictionary<string, RouterXML>();
        CyviVia.ManagementSuite.Diagnostics.ILog _log;

        public RouterLoader()
        {
            _log = CyviVia.ManagementSuite.Diagnostics.LogForNet.GetLogger("RouterLoader");
            Load();
        }

        #region IRouterLoader Members

        ICommandRouter IRouterLoader.GetRouter(Command command)
        {
            // Unknown types return null instead of throwing; the dispatcher turns that into a
            // failure report.
            if (!_commandTypesToRouters.ContainsKey(command.Type))
            {
                _log.FatalFormat("No router found for command type {0}", command.Type);
                return null;
            }

            RouterXML selectedRouter = _commandTypesToRouters[command.Type];
            return LoadRouter(selectedRouter);
        }

        public static String GetDefaultRouterDir()
        {
            // The router directory is a RoutersXML folder beside the running assembly, so an
            // assembly in folder X reads its routers from X\RoutersXML.
            String myAssemblyLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            return Path.Combine(myAssemblyLocation, "RoutersXML");
        }

        public string[] GetCommandTypes()
        {
            return _commandTypesToRouters.Keys.ToArray();
        }

        void Load()
        {
            var deserializer = new System.Xml.Serialization.XmlSerializer(typeof(RoutersXML));
            
            // Directory.GetFiles throws if the directory is missing, which makes the constructor
            // throw. Files are visited in whatever order it returns, and that order decides the
            // winner between duplicate claims.
            foreach (String file in Directory.GetFiles(GetRoutersXmlDir(), "*.xml"))
            {
                RoutersXML routers = null;
                try
                {
                    using (StreamReader reader = System.IO.File.OpenText(file))
                    {
                        routers = deserializer.Deserialize(reader) as RoutersXML;
                    }
                }
                catch (Exception ex)
                {
                    _log.FatalFormat("Unable to parse router XML {0} : {1}", file, ex.ToString());
                    continue;
                }

                if (routers == null || routers.Routers == null)
                {
                    _log.FatalFormat("Router XML {0} contains no router list", file);
                    continue;
                }

                foreach (var router in routers.Routers)
                {
                    try
                    {
                        ICommandRouter commandRouter = LoadRouter(router);
                        if (commandRouter != null)
                        {
                            // The instance is created only to read HandlesWhichCommands and is
                            // then dropped; the table keeps the XML entry, not the object.
                            string[] commandTypes = commandRouter.HandlesWhichCommands;

                            foreach (string commandType in commandTypes)
                            {
                                if (_commandTypesToRouters.ContainsKey(commandType))
                                    _log.FatalFormat("{0} is being reported as handled by more than one router : {1}\\{2}",
                                        commandType, router.AssemblyPath, router.ClassName);

                                _log.InfoFormat("Command {0} will be handled by {1}|{2}", commandType, router.AssemblyPath, router.ClassName);
                                _commandTypesToRouters[commandType] = router;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.FatalFormat("Failed to query router {0},{1} : {2}",
                            router.AssemblyPath, router.ClassName, ex.ToString());
                        continue;
                    }
                }
            }
        }

        ICommandRouter LoadRouter(RouterXML routerXML)
        {
            try
            {
                var assembly = Assembly.LoadFrom(routerXML.AssemblyPath);
                // CreateInstance yields null when the class is not found, and the as cast yields
                // null when it does not implement ICommandRouter, so callers get null in both
                // cases.
                return assembly.CreateInstance(routerXML.ClassName) as ICommandRouter;
            }
            catch (Exception ex)
            {
                _log.FatalFormat("Failed to load router({0},{1}) : {2}",
                    routerXML.AssemblyPath, routerXML.ClassName, ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Virtual so a subclass can read router files from another directory; the base uses the
        /// default directory.
        /// </summary>
        protected virtual String GetRoutersXmlDir()
        {
            return RouterLoader.GetDefaultRouterDir();
        }

        #endregion
    }
}
