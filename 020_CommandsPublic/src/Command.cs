/*
 * Records one queued command with its payload, owner, timestamps, state and outcome; it serializes
 * both as a data contract and with binary serialization, and instances compare by GUID.
 */
using System;
using System.Runtime.Serialization;

namespace Commands.Public
{
    [Serializable]
    [DataContract]
    public class Command : IComparable
    {
        [DataMember]
        public string Type;
        [DataMember]
        public string Data;
        [DataMember]
        public string GUID;
        [DataMember]
        public string Owner;
        [DataMember]
        public DateTime FinishedOn;
        [DataMember]
        public DateTime CreatedOn;
        [DataMember]
        public CommandState State;
        [DataMember]
        public bool Failed;
        [DataMember]
        public string ExceptionString;//Was there an exception?
        [DataMember]
        public string ReturnedData;//Empty string or serialized command-specific data. This is additional info that the sender may need to know. 
        [DataMember]
        public string ResourceStringData;//a serialized ResourceData object, which tells a client the id str and plm values that it can use to derive a human friendly eror message
        [DataMember]
        public bool HasLogData;//whether or not there is log data

        /// <summary>
        /// A null or non-Command argument sorts this instance after it; a null own GUID sorts this
        /// instance first; otherwise a culture-sensitive string comparison of the GUIDs decides.
        /// </summary>
        public int CompareTo(object obj)
        {
            var right = obj as Command;
            if (right == null)
            {
                return 1;
            }
            // Two null GUIDs compare as equal.
            if (GUID == null)
            {
                return right.GUID == null ? 0 : -1;
            }
            return GUID.CompareTo(right.GUID);
        }
    }
}
