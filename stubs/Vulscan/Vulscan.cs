// Stand-in for the maker's scanner vulscan.exe: only its spyware dump, which 096's spyware import
// runs as vulscan.exe /DumpSpyware /AppDataDir="<folder>" ... The content files of the folder
// (core.*.*.aawdef, here XML documents whose root holds <Threat ID=".."> elements with TAC,
// Category and Description) are dumped into spyware.xml, their count into signatures.xml, and the
// compatibility check's result (CP_OK) into vulscan.CCP. A content file that is not readable ends
// the run with exit code 1.
using System;
using System.IO;
using System.Xml;

namespace Vulscan
{
    static class Program
    {
        static int Main(string[] args)
        {
            string folder = null;
            bool dump = false;
            foreach (string arg in args)
            {
                if (arg.Equals("/DumpSpyware", StringComparison.OrdinalIgnoreCase))
                    dump = true;
                else if (arg.StartsWith("/AppDataDir=", StringComparison.OrdinalIgnoreCase))
                    folder = arg.Substring("/AppDataDir=".Length).Trim('"').Replace('\\', Path.DirectorySeparatorChar);
            }
            if (!dump || folder == null)
                return 2;

            XmlDocument spyware = new XmlDocument();
            XmlElement threats = spyware.CreateElement("Spyware");
            spyware.AppendChild(threats);
            try
            {
                foreach (string file in Directory.GetFiles(folder, "core.*.*.aawdef"))
                {
                    XmlDocument content = new XmlDocument();
                    content.Load(file);
                    foreach (XmlNode threat in content.DocumentElement.SelectNodes("Threat"))
                        threats.AppendChild(spyware.ImportNode(threat, true));
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
            spyware.Save(Path.Combine(folder, "spyware.xml"));
            File.WriteAllText(Path.Combine(folder, "signatures.xml"),
                "<Counts><family>" + threats.ChildNodes.Count + "</family></Counts>");
            File.WriteAllText(Path.Combine(folder, "vulscan.CCP"), "CP_OK");
            return 0;
        }
    }
}
