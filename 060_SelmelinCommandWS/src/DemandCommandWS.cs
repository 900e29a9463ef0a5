using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using NLog;
using Selmelin.CommandClassLibrary;
using System.Messaging;
using System.Configuration;
using System.Collections.Generic;

namespace Selmelin.CommandWS
{
    /// <summary>
    /// Web service that queues on-demand commands for managed devices.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    public class DemandCommandWS : System.Web.Services.WebService
    {
        /// <summary>
        /// Generalized command handling method .. this is the main entry point for
        /// the initiation of new commands to be send to managed devices.
        /// </summary>
        /// <param name="platformtype">Device Platform that we would like to test</param>
        /// 
        /// <returns>
        /// Return <c>0</c> if successful, <c>-1</c> if unsuccessful
        /// </returns>
        [WebMethod]
        public int Command(int platformtype, string deviceid, int commandid, String[] args)
        {
            int retVal = 0;

            Log( LogLevel.Trace, "Command( PlatformType[ {0} ], DeviceId[ {1} ], CommandId[ {2}] )",
                platformtype, deviceid, commandid, args );
            try
            {
                DemandCommand_2 cmd = new DemandCommand_2( platformtype, deviceid, commandid, args );
                using (MessageQueue queue = GetMessageQueue())
                    queue.Send(cmd);
            }
            catch (Exception e)
            {
                LogException(LogLevel.Error, string.Format("Command( PlatformType[ {0} ], DeviceId[ {1} ], CommandId[ {2}], Args[ {3} ]) : Exception.", 
                    platformtype, deviceid, commandid, string.Join( "],[", args ) ), e);
                retVal = -1;
            }

            return retVal;
        }


        /// <summary>
        /// Generalized command handling method .. this is the main entry point for
        /// the initiation of new commands to be send to managed devices.
        /// </summary>
        /// <param name="platformtype">Device Platform that we would like to test</param>
        /// 
        /// <returns>
        /// Return <c>0</c> if successful, <c>-1</c> if unsuccessful
        /// </returns>
        [WebMethod]
        public int CommandEx(int platformtype, string deviceid, int commandid, string args)
        {
            int retVal = 0;
            Log(LogLevel.Trace, "Command( PlatformType[ {0} ], DeviceId[ {1} ], CommandId[ {2}], Args[ {3} ] )",
                platformtype, deviceid, commandid, args);
            try
            {
                String [] argList = ArgSplit( args );
                DemandCommand_2 cmd = new DemandCommand_2(platformtype, deviceid, commandid, argList);
                using (MessageQueue queue = GetMessageQueue())
                    queue.Send(cmd);
            }
            catch (Exception e)
            {
                LogException(LogLevel.Error, string.Format("Command( PlatformType[ {0} ], DeviceId[ {1} ], CommandId[ {2}], Args[ {3} ]) : Exception.",
                    platformtype, deviceid, commandid, args), e);
                retVal = -1;
            }

            return retVal;
        }

        /// <summary>
        /// Private helper method to parse single argument strings into a series of individual 
        /// parameters which represent a single argument list.  Spaces are ignored except for within 
        /// quoted section, which are assumed to encapsulate a single argument
        /// which may contain spaces.
        /// </summary>
        /// <param name="argString">a single string representing the argumetns we would like to send to a device</param>
        /// <returns>
        /// an Array of strings representing the individual arguments
        /// </returns>
        private String[] ArgSplit( string argString )
        {
            List<String> strArray = new List<String>();

            String [] quotedSplit = argString.Split('"');

            for (int i = 0; i < quotedSplit.Length; i++)
            {
                if ((i & 1) == 1)
                {
                    strArray.Add(quotedSplit[i]);
                }
                else
                {
                    String [] spacedSplit = quotedSplit[i].Split( new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );
                    strArray.AddRange( spacedSplit );
                }
            }

            return strArray.ToArray();
        } // private String[] ArgSplit(argString)

        [WebMethod]
        public int Lock(string UDID, string Token, string Magic)
        {
            int retVal = 0;
            try
            {
                Log( LogLevel.Trace, "Lock(UDID[ {0} ], Token[ {1} ], Magic[ {2}] )",
                    UDID, Token, Magic );
                DemandCommand cmd = new DemandCommand(UDID, Token, Magic, "RealTime", "Lock");
                using (MessageQueue queue = GetMessageQueue())
                    queue.Send(cmd);
            }
            catch (Exception e)
            {
                LogException(LogLevel.Error, string.Format("Lock(UDID[{0}], Token[{1}], Magic[{2}]) : Exception.", UDID, Token, Magic), e);
                retVal = -1;
            }

            return retVal;
        }


        [WebMethod]
        public int Wipe(string UDID, string Token, string Magic)
        {
            int retVal = 0;
            try
            {
                DemandCommand cmd = new DemandCommand(UDID, Token, Magic, "RealTime", "Wipe");
                using (MessageQueue queue = GetMessageQueue())
                    queue.Send(cmd);
            }
            catch (Exception e)
            {
                LogException(LogLevel.Error, string.Format("Wipe(UDID[{0}], Token[{1}], Magic[{2}]) : Exception.", UDID, Token, Magic), e);
                retVal = -1;
            }

            return retVal;
        }


        [WebMethod]
        public int RemovePasscode(string UDID, string Token, string Magic, string UnlockToken)
        {
            int retVal = 0;
            try
            {
                DemandCommand cmd = new DemandCommand(UDID, Token, Magic, UnlockToken, "RealTime", "RemovePasscode");
                using (MessageQueue queue = GetMessageQueue())
                    queue.Send(cmd);
            }
            catch (Exception e)
            {
                LogException(LogLevel.Error, string.Format("RemovePasscode(UDID[{0}], Token[{1}], Magic[{2}]) : Exception.", UDID, Token, Magic), e);
                retVal = -1;
            }

            return retVal;
        }

        [WebMethod]
        public int UnManageDevice(string UDID, string Token, string Magic)
        {
            int retVal = 0;
            try
            {
                DemandCommand cmd = new DemandCommand(UDID, Token, Magic, "UnManage", string.Empty);
                using (MessageQueue queue = GetMessageQueue())
                    queue.Send(cmd);
            }
            catch (Exception e)
            {
                LogException(LogLevel.Error, string.Format("UnManageDevice(UDID[{0}], Token[{1}], Magic[{2}]) : Exception.", UDID, Token, Magic), e);
                retVal = -1;
            }

            return retVal;
        }

        [WebMethod]
        public int DeleteAllCommandsDevice(string UDID, string Token, string Magic)
        {
            int retVal = 0;
            try
            {
                DemandCommand cmd = new DemandCommand(UDID, Token, Magic, "DeleteAll", string.Empty);
                using (MessageQueue queue = GetMessageQueue())
                    queue.Send(cmd);
            }
            catch (Exception e)
            {
                LogException(LogLevel.Error, string.Format("DeleteAllCommandsDevice(UDID[{0}], Token[{1}], Magic[{2}]) : Exception.", UDID, Token, Magic), e);
                retVal = -1;
            }

            return retVal;
        }

        [WebMethod]
        public int GetInventory(string UDID, string InventoryCommandSubType, string Token, string Magic)
        {
            int retVal = 0;
            try
            {
                DemandCommand cmd = new DemandCommand(
                    UDID,
                    Token,
                    Magic,
                    "Inventory",
                    InventoryCommandSubType);
                using (MessageQueue queue = GetMessageQueue())
                    queue.Send(cmd);
            }
            catch (Exception e)
            {
                LogException(LogLevel.Error, string.Format("GetInventory(UDID[{0}], InventoryCommandSubType[{1}], Token[{2}], Magic[{3}]) : Exception.", UDID, InventoryCommandSubType, Token, Magic), e);
                retVal = -1;
            }

            return retVal;
        }

        [WebMethod]
        public int UpdatePolicies(string UDID, string Token, string Magic)
        {
            int retVal = 0;
            try
            {
                DemandCommand cmd = new DemandCommand(
                    UDID,
                    Token,
                    Magic,
                    "Policy",
                    string.Empty);
                using (MessageQueue queue = GetMessageQueue())
                    queue.Send(cmd);
            }
            catch (Exception e)
            {
                LogException(LogLevel.Error, string.Format("UpdatePolicies(UDID[{0}], Token[{1}], Magic[{2}]) : Exception.", UDID, Token, Magic), e);
                retVal = -1;
            }

            return retVal;
        }


        [WebMethod]
        public int ForceDeviceCheckin(string UDID, string Token, string Magic)
        {
            int retVal = 0;
            try
            {
                DemandCommand cmd = new DemandCommand(
                    UDID,
                    Token,
                    Magic,
                    "Poke",
                    string.Empty);
                using (MessageQueue queue = GetMessageQueue())
                    queue.Send(cmd);
            }
            catch (Exception e)
            {
                LogException(LogLevel.Error, string.Format("ForceDeviceCheckin(UDID[{0}], Token[{1}], Magic[{2}]) : Exception.", UDID, Token, Magic), e);
                retVal = -1;
            }

            return retVal;
        }

        /// <summary>
        /// Helper method to retrieve the name of the MSMQ used for queuing
        /// the commands for managed devices.
        /// </summary>
        /// 
        /// <returns>the queue name, or <c>null</c> if it is not configured</returns>
        private string GetMessageQueueName()
        {
            string retVal = null;
            try
            {
                //
                // Retrieve the 'DemandCommandMSMQName' value from the WebConfig using the
                // ConfigurationManager .. as we don't know what the contents of this
                // value really is at this point, we simply need to try to insure
                // that it is not null.
                //
                retVal = ConfigurationManager.AppSettings["DemandCommandMSMQName"];
            }
            catch (ConfigurationErrorsException cfgEx)
            {
                LogException(LogLevel.Error, string.Format("GetMessageQueueName() : ConfigurationErrorsException."), cfgEx);
            }
            catch (Exception e)
            {
                LogException(LogLevel.Error, string.Format("GetMessageQueueName() : Exception."), e);
            }
            finally
            {
                if (null == retVal)
                {
                    Log(LogLevel.Error, "GetMessageQueueName() : ConfigurationManager.AppSettings['DemandCommandMSMQName'] was not found in WebConfig.");
                }
            }

            return retVal;
        }

        /// <summary>
        /// Helper method to open the configured MSMQ .. failures are logged and
        /// result in a <c>null</c> return value.
        /// </summary>
        /// 
        /// <returns>the opened queue, or <c>null</c> if it does not exist or could not be opened</returns>
        private MessageQueue GetMessageQueue()
        {
            //
            // Get the message queue identifier from the web configuration
            // strings.
            //
            string msgQueueName = GetMessageQueueName();
            MessageQueue retVal = null; 

            //
            // Make sure that the message queue exists, and opens correctly ..
            //
            try
            {
                // Mono's MSMQ (its RabbitMQ provider) answers false to Exists for every queue.
                if (MessageQueue.Exists(msgQueueName) || Type.GetType("Mono.Runtime") != null)
                {
                    retVal = new MessageQueue(msgQueueName);
                }
            }
            catch (Exception e)
            {
                LogException(LogLevel.Error, string.Format("GetMessageQueue( {0} ) : Exception.", msgQueueName), e);
            }

            return retVal;
        }


        /// <summary>
        /// The logging helper
        /// </summary>
        private Logger logger = LogManager.GetCurrentClassLogger();


        /// <summary>
        /// Logging helper method 
        /// </summary>
        public void Log(LogLevel level, string message, params object[] args)
        {
            if (logger != null)
            {
                logger.Log(level, message, args);
            }
        }

        /// <summary>
        /// Logging helper exception fault method 
        /// </summary>
        public void LogException(LogLevel level, string message, Exception exception)
        {
            if (logger != null)
            {
                logger.LogException(level, message, exception);
            }
        }
    }
}
