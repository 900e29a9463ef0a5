/*
 * Runs one command inside the child process. It looks up a router for the command's type and hands
 * it a services object that exposes the command and collects its results. It then reports the
 * outcome to the web service through a caller-supplied runner that opens and closes a client
 * around each call. Success marks the command finished with failed false. Any exception, whether
 * from lookup, routing or the success report itself, marks it finished with failed true and the
 * exception text, and is then rethrown.
 */
using System;
using Commands.Public;

namespace Commands.Service
{
    public class CommandDispatcher : ICommandDispatcher
    {
        IRouterLoader _routerLoader;

        public CommandDispatcher() : this(new RouterLoader())
        {
        }
        public CommandDispatcher(IRouterLoader routerLoader)
        {
            _routerLoader = routerLoader;
        }

        /// <summary>
        /// runWithCommandsWS receives a block and must run it against a web service client; the
        /// dispatcher never holds a client itself.
        /// </summary>
        public void Dispatch(Command command, Action<Action<ICommandsWS>> runWithCommandsWS)
        {
            CyviVia.ManagementSuite.Diagnostics.ILog logger = CyviVia.ManagementSuite.Diagnostics.LogForNet.GetLogger("Dispatcher");
            // Created before the try so the outer catch can still send whatever StatusData the
            // router filled in before failing.
            ProcessCommandServices commandServices = new ProcessCommandServices(command);
            
            try
            {
                logger.InfoFormat("Processing command type {0}, guid {1}", command.Type, command.GUID);
                ICommandRouter router = _routerLoader.GetRouter(command);
                // A null router means the type is not in the loaded table or its class could not
                // be instantiated; throwing here sends it to the failure report below.
                if (router == null)
                {
                    throw new ArgumentException(string.Format("No handler for for command type {0}", command.Type));
                }
                else
                {
                    try
                    {
                        router.ProcessCommand(commandServices);
                        logger.InfoFormat("Finished processing command");

                        // Reached only if ProcessCommand returned normally. A throw from this
                        // report is also caught, so a command whose success report fails is then
                        // reported as failed.
                        runWithCommandsWS(commandsWS =>
                        {
                            commandsWS.MarkCommandFinished(command.GUID, false, commandServices.StatusData);
                        });
                        logger.InfoFormat("Updated command queue");
                    }
                    catch (Exception ex)
                    {
                        logger.InfoFormat("Router failed to process command {0}, guid {1} - not marking as completed: {2}",
                            command.Type, command.GUID, ex.ToString());
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                // Something went wrong trying to process the command at all (even before we could do so)
                // if we should be able to determine the command owner, post some other additional data indicating it failed.
                // otherwise, the owner will be unable to determine it completed, since it will have been marked as in-progress.
                try
                {
                    // This is the same object the router wrote into, so returned data and log text
                    // saved before the failure go out with the exception string.
                    StatusData statusData = commandServices.StatusData;
                    statusData.ExceptionString = ex.ToString();

                    runWithCommandsWS(commandsWS =>
                                          {
                                              commandsWS.MarkCommandFinished(command.GUID, true, statusData);    
                                          });
                }
                catch (Exception ex2)
                {
                    // If even the failure report fails, the command stays marked in progress on
                    // the web service; this is only logged so the original exception can still be
                    // rethrown.
                    logger.InfoFormat("Failed to mark the command as finished (for failure) : {0}", ex2.ToString());
                }
                
                logger.InfoFormat("Problem processing command {0}, guid {1} : {2}", 
                    command.Type, command.GUID, ex.ToString());
                throw;
            }
        }

        public string[] GetSupportedCommandTypes()
        {
            return _routerLoader.GetCommandTypes();
        }

        /// <summary>
        /// Per-command view handed to the router: reads come from the command, and writes land in
        /// one StatusData that the dispatcher sends when reporting.
        /// </summary>
        class ProcessCommandServices : IProcessCommandServices
        {
            Commands.Public.StatusData _statusData;
            Commands.Public.Command _command;

            public ProcessCommandServices(Commands.Public.Command command)
            {
                _command = command;
                _statusData = new StatusData();
            }
            
            #region IProcessCommandServices Members

            /// <summary>
            /// Each Save call overwrites the previous value of its field, so only the last returned
            /// data, log text or UI string is kept.
            /// </summary>
            public void SaveReturnedData<TReturnedData>(TReturnedData returnedData)
                where TReturnedData : class
            {
                _statusData.ReturnedData = XmlStringizer.Serialize<TReturnedData>(returnedData);
            }

            public void SaveLogData(string logData)
            {
                _statusData.LogData = logData;
            }

            public void SaveUIString(ResourceStringData resourceString)
            {
                _statusData.ResourceStringData = XmlStringizer.Serialize<ResourceStringData>(resourceString);
            }

            public TCommandData GetCommandData<TCommandData>()
                where TCommandData : class
            {
                // Returns null when the command carries no data (null or empty string); otherwise
                // the XML is deserialized into the requested type.
                TCommandData data = XmlStringizer.Deserialize<TCommandData>(_command.Data);
                return data;
            }

            public string Type
            {
                get
                {
                    return _command.Type;
                }
            }

            public string Guid
            {
                get
                {
                    return _command.GUID;
                }
            }

            public string Owner
            {
                get
                {
                    return _command.Owner;
                }
            }

            public Commands.Public.StatusData StatusData
            {
                get
                {
                    return _statusData;
                }
            }

            #endregion
        }
    }
}
