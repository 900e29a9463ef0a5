/*
 * One command of a patch's install or uninstall script: its type and named arguments.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

namespace CyviVia.ManagementSuite.PatchBiz
{
    public class PatchCommand
    {
        [XmlAttribute] public string Type;

        [XmlArray("Args"), XmlArrayItem("Arg", typeof(PatchCommandArg))]
        public ArrayList Arguments = new ArrayList();

        public PatchCommand Clone()
        {
            PatchCommand c = new PatchCommand();
            c.Type = Type;
            foreach (PatchCommandArg a in Arguments)
                c.Arguments.Add(new PatchCommandArg { Name = a.Name, ValueSerialized = a.ValueSerialized });
            return c;
        }
    }

    public class PatchCommandArg
    {
        [XmlAttribute] public string Name;
        /// <summary>The argument's value in its stored string form.</summary>
        [XmlText] public string ValueSerialized;
    }
}
