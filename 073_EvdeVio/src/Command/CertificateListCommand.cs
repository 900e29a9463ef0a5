/*
 * Defines the certificate-list request, which carries no settings of its own. Each constructor
 * only makes sure a RequestType is present, filling in CertificateList when it is missing. The XML
 * and Command constructors then throw CommandTypeMismatch if the type found is anything else.
 */
using System;
using System.Runtime.Serialization;

namespace EvdeVio.Command {
    [Serializable]
    public class CertificateListCommand : Command, ISerializable {
        public CertificateListCommand() :
            base(string.Empty) {
            // if for some reason the request type was overwritten, it is corrected by this constructor
            if (!KeyPresent("RequestType")) {
                RequestType = CommandType.CertificateList;
            }
        }
        public CertificateListCommand(string xmlCommandNode) : base(xmlCommandNode) {
            // if for some reason the request type was removed, it is corrected by this constructor
            if (!KeyPresent("RequestType")) {
                RequestType = CommandType.CertificateList;
            }
            if (base.RequestType != CommandType.CertificateList) {
                throw new CommandTypeMismatch(
                    "XML passed does not represent a properly-formatted CertificateListCommand");
            }
        }
        /// <summary>
        /// Rebuilds the command from the other command's XML string, so a command whose payload
        /// lacks a RequestType is accepted and tagged as CertificateList.
        /// </summary>
        public CertificateListCommand(Command c) :
        base(c.GetXmlString()) {
            // if for some reason the request type was removed, it is corrected by this constructor
            if (!KeyPresent("RequestType")) {
                RequestType = CommandType.CertificateList;
            }
            if (RequestType != CommandType.CertificateList) {
                throw new CommandTypeMismatch("Given Command does not represent a valid CertificateListCommand");
            }
        }
        // this is required to maintain backwards compatibility with various interfaces/APIs
        public CertificateListCommand(SerializationInfo info, StreamingContext ctxt) :
        this(info.GetString("XML")) {
        }
    }
}
