/*
 * Carries the common command data and a count of discovered devices for display, filled from
 * command results by the two-argument constructor.
 */
using System.Runtime.Serialization;

namespace Mobile.Public
{
    [DataContract]
    public class GetDevicesUIData
    {
        [DataMember]
        public CommandUIData CommonData;

        [DataMember]
        public string ServerName;

        [DataMember]
        public int NumberDevicesDiscovered;

        public GetDevicesUIData()
        {}

        public GetDevicesUIData(CommandUIData cmdData, GetDevicesCommandResults results)
        {
            this.CommonData = cmdData;
            // Always empty here; results must not be null.
            this.ServerName = "";
            this.NumberDevicesDiscovered = results.NumberDevicesDiscovered;
        }
    }
}
