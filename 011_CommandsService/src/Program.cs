/*
 * Entry point with three roles chosen by the arguments: no arguments runs the Windows service,
 * /child processes one command read from standard input, and anything else goes to DebugModes.
 */
using System;
using Commands.Public;
using CyviVia.ManagementSuite.Diagnostics;
using System.ServiceProcess;

namespace Commands.Service
{
    static class Program
    {
        /// <summary>
        /// Opens a fresh web service client for one block and always closes it, even when the block
        /// throws; the dispatcher receives this as its only way to reach the web service.
        /// </summary>
        static void RunWithCommandsWS(Action<ICommandsWS> block)
        {
            ICommandsWS service = Commands.WSProxy.CommandsWSProxy.GetCommandsWebClient();
            try
            {
                block(service);
            }
            finally
            {
                Commands.WSProxy.CommandsWSProxy.CloseClient(service);
            }
        }

        static void Main(string[] args)
        {
            if ((args != null) && (args.Length >= 1))
            {
                if (args[0] == "/child")
                {
                    ILog log = LogForNet.GetLogger("Command.Child");
                    try
                    {
                        System.IO.StreamReader inputStream = new System.IO.StreamReader(Console.OpenStandardInput());
                        // The parent writes the whole command as one base64 line, so a single
                        // ReadLine reads all of it.
                        string base64Data = inputStream.ReadLine();

                        log.Info("In child process");
                        Command command = Commands.Service.CommandServiceSerializer.ConvertFromBase64(base64Data);
                        log.InfoFormat("Deserialized {0}", command.GUID);

                        IRouterLoader loader = new RouterLoader();
                        CommandDispatcher dispatcher = new CommandDispatcher(loader);
                        dispatcher.Dispatch(command, Program.RunWithCommandsWS);

                        log.InfoFormat("Process end for {0}", command.GUID);
                    }
                    catch (Exception ex)
                    {
                        // Dispatch rethrows after reporting a failure, so errors end here: they
                        // are logged and the child process exits normally.
                        log.FatalFormat("Error while processing command : {0}", ex.ToString());
                    }
                }
                else
                {
                    DebugModes modes = new DebugModes(args);
                    modes.Handle();
                    return;
                }
            }
            else
            {
                ServiceBase[] ServicesToRun;

                ServicesToRun = new ServiceBase[] 
                { 
                    new CommandService() 
                };

                // Blocks until the service control manager stops the service.
                ServiceBase.Run(ServicesToRun);
            }
		}
	}
}
