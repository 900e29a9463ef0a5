/*
 * XML shape of a router list file: a Routers root holding Router elements, each naming an assembly
 * path and a class to instantiate.
 */
using System;
using System.Xml.Serialization;

namespace Commands.Service.XML
{
    [XmlRoot("Routers")]
    public class RoutersXML
    {
        [XmlArray,
            XmlArrayItem("Router", typeof(RouterXML))]
        public RouterXML[] Routers;
    }

    public class RouterXML
    {
        [XmlAttribute]
        public String AssemblyPath;
        [XmlAttribute]
        public String ClassName;
    }
}
