/*
 * Handles command lines other than no arguments and /child. It can run the service in the console
 * or write a router XML file for a given assembly and class. Any unmatched command line, and any
 * failure, is logged and rethrown.
 */
using System;
using System.Linq;
using System.Threading;

namespace Commands.Service
{
    public class DebugModes
    {
        private string[] _args;

        public DebugModes(string[] args)
        {
            if (args == null)
            {
                _args = new string[0];
            }
            else
            {
                _args = args;
            }
        }

        public void Handle()
        {
            try
            {
                // Arguments must match exactly in count and keyword; for instance, addrouter with
                // only a path falls through to the unhandled-command exception.
                if ((_args.Length == 1) && (_args[0] == "run"))
                {
                    HandleRun();
                }
                else if ((_args.Length == 2) && (_args[0] == "fromfile"))
                {
                    HandleFromFile(_args[1]);
                }
                else if ((_args.Length == 3) && (_args[0] == "addrouter"))
                {
                    HandleAddRouter(_args[1], _args[2]);
                }
                else
                {
                    throw new ApplicationException(string.Format("Command line is unhandled: {0}:", string.Join(" ", _args)));
                }
            }
            catch (Exception ex)
            {
                CyviVia.ManagementSuite.Diagnostics.ILog log = CyviVia.ManagementSuite.Diagnostics.LogForNet.GetLogger("DebugModes");
                log.FatalFormat("Failed : {0}", ex.ToString());
                throw;
            }
        }

        private void HandleAddRouter(string routerDllPath, string className)
        {
            CyviVia.ManagementSuite.Diagnostics.RollingLog.Log("Adding router {0}, {1}", routerDllPath, className);

            Commands.Service.XML.RoutersXML routers = new Commands.Service.XML.RoutersXML();
            Commands.Service.XML.RouterXML newRouter = new Commands.Service.XML.RouterXML();
            newRouter.AssemblyPath = routerDllPath;
            newRouter.ClassName = className;
            routers.Routers = new Commands.Service.XML.RouterXML[] { newRouter };

            // The file is named after the DLL, so Foo.dll becomes Foo.xml in the router directory,
            // and an existing file of that name is overwritten with just this one router.
            string newFileName = System.IO.Path.GetFileNameWithoutExtension(routerDllPath) + ".xml";
            Commands.Service.XML.XmlHelper.Serialize<Commands.Service.XML.RoutersXML>(routers, System.IO.Path.Combine(RouterLoader.GetDefaultRouterDir(), newFileName));
        }

        private void HandleRun()
        {
            // Uses the same start path as the installed service, but OnStop is never called, so
            // the process runs until it is killed.
            CommandServiceImpl impl = new CommandServiceImpl(new CommandServices());
            impl.OnStart();

            // OnStart returns once its threads are running; this loop keeps the calling thread
            // parked.
            while (true)
            {
                Thread.Sleep(1000);
            }
        }

        private void HandleFromFile(string xmlFileWithCommand)
        {
        }
    }
}
