/*
 * Holds the outcome details sent when a command is marked finished; the constructor sets every
 * field to an empty string, so none of them starts null.
 */
using System.Runtime.Serialization;

namespace Commands.Public
{
    [DataContract]
    public class StatusData
    {
        public StatusData()
        {
            ExceptionString = "";
            ResourceStringData = "";
            LogData = "";
            ReturnedData = "";
        }

        [DataMember]
        public string ExceptionString;
        [DataMember]
        public string ResourceStringData;
        [DataMember]
        public string LogData;
        [DataMember]
        public string ReturnedData;
    }
}
