/*
 * Holds the header fields every payload shares and that MEBaseService copies into table columns:
 * UUID as key, display name for lists, and type for filtering. Each property is a data member, so
 * the serializer writes it into the stored XML. Initializers give new objects empty strings and
 * version 0, but DataContractSerializer builds objects without running constructors or
 * initializers, so members absent from stored XML come back null. PayloadType is virtual so a
 * subclass can keep it in its own storage.
 */
using System.Runtime.Serialization;

namespace MasterEditor.Web
{
    [DataContract]
    public class BasicPayload
    {
        private string m_payloadDesc = string.Empty;
        private string m_payloadDisplayName = string.Empty;
        private string m_payloadId = string.Empty;
        private string m_payloadOrg = string.Empty;
        private string m_payloadType = string.Empty;
        private string m_payloadUUID = string.Empty;
        private int m_payloadVersion = 0;

        [DataMember]
        public string PayloadDescription
        {
            set { m_payloadDesc = value; }
            get { return m_payloadDesc; }
        }
        [DataMember]
        public string PayloadDisplayName
        {
            set { m_payloadDisplayName = value; }
            get { return m_payloadDisplayName; }
        }
        [DataMember]
        public string PayloadIdentifier
        {
            set { m_payloadId = value; }
            get { return m_payloadId; }
        }
        [DataMember]
        public string PayloadOrganization
        {
            set { m_payloadOrg = value; }
            get { return m_payloadOrg; }
        }
        [DataMember]
        public virtual string PayloadType
        {
            set { m_payloadType = value; }
            get { return m_payloadType; }
        }
        [DataMember]
        public string PayloadUUID
        {
            set { m_payloadUUID = value; }
            get { return m_payloadUUID; }
        }
        [DataMember]
        public int PayloadVersion
        {
            set { m_payloadVersion = value; }
            get { return m_payloadVersion; }
        }
    }
}
