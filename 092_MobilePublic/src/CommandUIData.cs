/*
 * Carries one command's timing, owner, state and failure detail to the console as a WCF data
 * contract. HasAnyLogData tells whether there is anything log-like to show for the command.
 */
using System;
using System.Runtime.Serialization;
using Commands.Public;

namespace Mobile.Public
{
    [DataContract]
    public class CommandUIData
    {
        [DataMember]
        public DateTime DateCommandCreated;
        [DataMember]
        public DateTime DateCommandFinished;
        [DataMember]
        public string CommandOwner;
        [DataMember]
        public Commands.Public.CommandState CommandState;
        [DataMember]
        public ServerTypes ServerType;
        [DataMember]
        public bool Failed;
        [DataMember]
        public string ExceptionString;
        [DataMember]
        public ResourceStringData StringData;
        [DataMember]
        public string CommandGuid;
        [DataMember]
        public bool HasLogData;

        /// <summary>
        /// Returns true when an exception text was captured or HasLogData is set. For example,
        /// Failed set to true with ExceptionString "" and HasLogData false still gives false.
        /// </summary>
        public bool HasAnyLogData()
        {
            if(!string.IsNullOrEmpty(ExceptionString) || HasLogData)
            {
                return true;
            }
            return false;
        }
    }
}
