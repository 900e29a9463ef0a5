/*
 * Runs the service's work on two threads. The polling thread fetches unprocessed commands of the
 * supported types and launches one child copy of this executable per command, passing the command
 * on its standard input. It then prunes exited children and waits for the poll interval or an
 * early wake-up. The second thread hosts a local endpoint whose calls set the wake-up event.
 * Stopping kills the tracked children and sets the shutdown event, which closes the endpoint and
 * ends the poll loop after its current wait.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Commands.Public;
using System.Threading;
using CyviVia.ManagementSuite.Diagnostics;
using System.ServiceProcess;
using System.Diagnostics;
using System.IO.Pipes;

namespace Commands.Service
{
    public class CommandServiceImpl
    {
        /// <summary>
        /// Supplies web clients, settings and the dispatcher; a new client is taken for each web
        /// call and closed after it.
        /// </summary>
        private ICommandServices _commandServices;
        ILog _log = LogForNet.GetLogger("Service");
        /// <summary>
        /// Holds children that have been launched and not yet pruned or killed. Every access is
        /// under a lock on the list, because the polling thread and OnStop touch it from different
        /// threads.
        /// </summary>
        List<Process> _commandServiceProcesses = new List<Process>();

        /// <summary>
        /// Static, so every instance in the process shares these events. One Set of the auto-reset
        /// event wakes one waiting poll and then resets, and several Sets before the wait collapse
        /// into a single early poll.
        /// </summary>
        static EventWaitHandle _getCommandsEvent = new EventWaitHandle(false, EventResetMode.AutoReset);
        /// <summary>
        /// Manual-reset, so once set it stays set and every later check sees the shutdown.
        /// </summary>
        static EventWaitHandle _serviceShutdownEvent = new EventWaitHandle(false, EventResetMode.ManualReset);

        public CommandServiceImpl(ICommandServices commandServices)
        {
            _commandServices = commandServices;
        }

        public void OnStart()
        {
            try
            {
                _log.Info("Service starting");
                Thread regularThread = new Thread(new ThreadStart(MainThread));
                regularThread.Start();
                Thread commandCheckStarterThread = new Thread(new ThreadStart(CommandCheckStarterThread));
                commandCheckStarterThread.Start();
            }
            catch (Exception ex)
            {
                _log.FatalFormat("Failed to start the service : {0}", ex.ToString());
            }
        }

        public void OnStop()
        {
            try
            {
                _log.Info("Service stopping");
                // Setting the event releases the endpoint host's wait and makes ShouldntShutDown
                // false, but the poll loop only notices after its current wait of up to
                // PollIntervalMS.
                _serviceShutdownEvent.Set();
                KillProcesses();
            }
            catch (Exception ex)
            {
                _log.FatalFormat("Failed to stop the service : {0}", ex.ToString());
            }
        }

        protected virtual bool ShouldntShutDown
        {
            get
            {
                if (_serviceShutdownEvent.WaitOne(0))
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Hook called after each wait, with true when the wake-up event was set and false when the
        /// interval ran out; the base does nothing.
        /// </summary>
        protected virtual void EventWasSignaled(bool wasSignaled)
        {
        }

        /// <summary>
        /// Does the per-command work on the polling thread. Failures while marking, starting or
        /// writing to the child only mark this local Command as failed and are not sent to the web
        /// service. The pipe notification is attempted in every case, right after launch and before
        /// the child has finished.
        /// </summary>
        protected void DispatchCommand(ICommandDispatcher dispatcher, Command command)
        {
            try
            {
                ICommandsWS commandsWS = _commandServices.CommandsWS;
                try
                {
                    commandsWS.MarkCommandInProgress(command.GUID);
                    // The child is this same executable; Main sees /child and runs the dispatcher
                    // in the new process.
                    string currentAssemblyPath = System.Reflection.Assembly.GetEntryAssembly().Location;

                    _log.WarnFormat("Getting ready to launch {0} for {1}", currentAssemblyPath, command.GUID);
                    ProcessStartInfo info = new ProcessStartInfo();
                    info.FileName = currentAssemblyPath;
                    info.Arguments = "/child";
                    info.RedirectStandardInput = true;
                    info.UseShellExecute = false;
                    Process newProcess = Process.Start(info);
                    string base64Data = CommandServiceSerializer.ConvertToBase64(command);
                    // One base64 line matches the single ReadLine in the child.
                    newProcess.StandardInput.WriteLine(base64Data);

                    lock (_commandServiceProcesses)
                    {
                        if (_serviceShutdownEvent.WaitOne(0))
                        {
                            // Stopping has already killed the tracked children, so this one ends here.
                            try
                            {
                                newProcess.Kill();
                            }
                            catch
                            {
                            }
                            newProcess.Close();
                        }
                        else
                        {
                            _commandServiceProcesses.Add(newProcess);
                        }
                    }
                }
                finally
                {
                    Commands.WSProxy.CommandsWSProxy.CloseClient(commandsWS);
                }
            }
            catch (Exception ex)
            {
                command.Failed = true;
                // Keeps an exception string already on the command and only fills an empty one.
                if ((command.ExceptionString == null) || (command.ExceptionString.Length == 0))
                {
                    command.ExceptionString = ex.ToString();
                }

                _log.WarnFormat("Failure processing command: {0}", ex.ToString());
            }

            try
            {
                // Send this command to the listening app, if one is actively listening.
                SendCommandsToNamedPipe(new Command[] { command });
            }
            catch (Exception ex)
            {
                _log.WarnFormat("Failure to send commands to pipe : {0}", ex.ToString());
            }
        }

        private void KillProcesses()
        {
            lock (_commandServiceProcesses)
            {
                _log.InfoFormat("Killing all child processes");

                foreach (Process p in _commandServiceProcesses)
                {
                    // Kill errors, such as for a child that already exited, are swallowed so one
                    // entry does not stop the rest; the list is emptied either way.
                    try
                    {
                        _log.InfoFormat("   pid {0}", p.Id);
                        p.Kill();
                    }
                    catch
                    {
                    }
                    finally
                    {
                        p.Close();
                    }
                }

                _commandServiceProcesses.Clear();
                _log.InfoFormat("Done killing processes");
            }
        }

        private void PruneDeadProcesses()
        {
            _log.InfoFormat("Pruning dead commands.service processes");

            lock (_commandServiceProcesses)
            {
                int startCount = _commandServiceProcesses.Count;
                _log.InfoFormat("{0} initial processes", startCount);

                // Walks backwards so RemoveAt does not shift entries not yet visited: with three
                // entries, removing index 2 leaves indexes 1 and 0 in place.
                for (int i = startCount - 1; i >= 0; i--)
                {
                    Process p = _commandServiceProcesses[i];
                    if (p.HasExited)
                    {
                        _commandServiceProcesses.RemoveAt(i);
                        p.Close();
                    }
                }

                _log.InfoFormat("{0} remaining processes after pruning", _commandServiceProcesses.Count);
            }
        }

        protected void MainThread()
        {
            try
            {
                _log.Info("Starting the thread delegate");

                // Taken once, so the supported command types are fixed for the life of this thread
                // even if the router files change.
                ICommandDispatcher dispatcher = _commandServices.Dispatcher;

                while (ShouldntShutDown)
                {
                    try
                    {
                        _log.Info("Checking for commands...");
                        // Stays null when the fetch throws; the exception then skips dispatching
                        // and pruning for this pass and is only logged, and the loop waits and
                        // tries again.
                        Command[] commands = null;
                        ICommandsWS commandsWS = _commandServices.CommandsWS;
                        try
                        {
                            commands = commandsWS.GetUnprocessedCommandsAndMarkInProgress(dispatcher.GetSupportedCommandTypes());
                        }
                        finally
                        {
                            Commands.WSProxy.CommandsWSProxy.CloseClient(commandsWS);
                        }

                        _log.InfoFormat("Received {0} commands", commands.Length);

                        foreach (Command command in commands)
                        {
                            DispatchCommand(dispatcher, command);
                        }

                        PruneDeadProcesses();
                    }
                    catch (Exception ex)
                    {
                        _log.WarnFormat("Failure processing commands: {0}", ex.ToString());
                    }

                    // Returns true when StartCheckForCommands set the event, and false after the
                    // full PollIntervalMS.
                    bool timeout = _getCommandsEvent.WaitOne(_commandServices.Settings.PollIntervalMS);
                    EventWasSignaled(timeout);
                }
            }
            catch (Exception ex)
            {
                _log.FatalFormat("Service thread failed : {0}", ex.ToString());
            }
        }

        private void CommandCheckStarterThread()
        {
            try
            {
                CommandCheckStarterHost host = new CommandCheckStarterHost();
                host.Run(_serviceShutdownEvent);
            }
            catch (Exception ex)
            {
                _log.FatalFormat("The command check starter has died : {0}", ex.ToString());
            }
        }

        private void SendCommandsToNamedPipe(Command[] commands)
        {
            // Does nothing unless raising processed-command events is enabled in settings.
            if (!Settings.Get().RaiseCommandProcessedEvents)
                return;
            
            if (commands.Length > 0)
            {
                try
                {
                    using (NamedPipeClientStream pipeClient = new NamedPipeClientStream(".", Settings.Get().ProcessedCommandsPipeName, PipeDirection.Out, PipeOptions.Asynchronous))
                    {
                        try
                        {
                            // Give it one second to connect - if it doesn't exist we don't want to block on it.
                            _log.InfoFormat("Waiting for connection to event pipe server");
                            // Throws TimeoutException after one second when no listener has the
                            // pipe open; that case is logged at info level below.
                            pipeClient.Connect(1000);
                            _log.InfoFormat("Connected to event pipe server");

                            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

                            // Strip off the data (only failures matter currently)

                            Command[] slightlyScrubbedCommands = (from c in commands
                                                                  select new Command
                                                                             {
                                                                                 // Only the type, failure flag and exception text are
                                                                                 // copied; the GUID, data and other fields keep their
                                                                                 // defaults in what the listener receives.
                                                                                 Type = c.Type,
                                                                                 Failed = c.Failed,
                                                                                 ExceptionString = c.ExceptionString
                                                                             }).ToArray();

                            formatter.Serialize(pipeClient, slightlyScrubbedCommands);
                            pipeClient.Flush();

                            _log.InfoFormat("Signalling data ready event");
                            // Opens or creates the named auto-reset event. It is set after the
                            // data is flushed, so a listener woken by it finds the data already
                            // written.
                            using (EventWaitHandle dataReadyEvent = new EventWaitHandle(false, EventResetMode.AutoReset, Settings.Get().ProcessedCommandsEventName))
                            {
                                dataReadyEvent.Set();
                            }

                            _log.InfoFormat("Waiting for pipeline drain");
                            // Blocks until the listener has read everything written, so disposing
                            // the pipe does not cut the data off.
                            pipeClient.WaitForPipeDrain();
                            _log.InfoFormat("Disposing client pipe");
                        }
                        catch (System.TimeoutException)
                        {
                            _log.InfoFormat("Timeout waiting for event pipe server, perhaps because one does not exist");
                        }
                    }
                }
                catch (Exception ex)
                {
                    _log.WarnFormat("Failure notifying listener of commands processed: {0}", ex.ToString());
                }
            }
        }

        public static void StartCheckForCommands()
        {
            // Static so the endpoint's service object, which holds no reference to this instance,
            // can wake the poll.
            _getCommandsEvent.Set();
        }
    }
}
