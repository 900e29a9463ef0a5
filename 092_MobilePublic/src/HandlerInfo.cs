/*
 * Names a handler type and its credentials, serialized by XmlSerializer under a HandlerInfo root
 * element.
 */
using System;
using System.Xml.Serialization;

namespace Mobile.Public
{
    [XmlRootAttribute(ElementName="HandlerInfo", IsNullable=false)]
	public class HandlerInfo
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor.
        /// </summary>
        public HandlerInfo()
        { }

        public HandlerInfo(string handlerType, Credentials creds)
        {
            HandlerType = handlerType;
            Creds = creds;
        }

        public String HandlerType { get; set; }
        public Credentials Creds { get; set; }
    }
}
