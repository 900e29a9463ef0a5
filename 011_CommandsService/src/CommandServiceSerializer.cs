/*
 * Packs a Command into one line of text for a child's standard input: XML, then UTF-8 bytes, then
 * base64, with the steps reversed on the other side.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using Commands.Public;

namespace Commands.Service
{
    static public class CommandServiceSerializer
    {
        public static string ConvertToBase64(Command command)
        {
            string datastr = Commands.Service.XmlStringizer.Serialize<Command>(command);
            byte[] ascii = Encoding.UTF8.GetBytes(datastr.ToCharArray());
            string base64 = Convert.ToBase64String(ascii);
            return base64;
        }

        public static Command ConvertFromBase64(string base64Data)
        {
            // Throws on text that is not valid base64, including a null line from empty input.
            byte[] ascii = Convert.FromBase64String(base64Data);
            string datastr = Encoding.UTF8.GetString(ascii);
            Command command = Commands.Service.XmlStringizer.Deserialize<Command>(datastr);
            return command;
        }
    }
}
