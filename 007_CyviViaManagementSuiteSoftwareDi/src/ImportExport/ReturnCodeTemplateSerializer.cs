/*
 * Defines the XML shape of an exported return-code template. A ReturnCodeTemplate root holds the
 * name, description, type, default action and default-action message as elements. These are
 * followed by one ReturnCode element per code, whose single value, range, message and type are
 * attributes. Instances are created through GetInstance and are filled either by code before
 * export or by XmlSerializer on import.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business.ImportExport
{
    [XmlRoot("ReturnCodeTemplate")]
    public class ReturnCodeTemplateSerializer
    {
        /// <summary>
        /// Holds ReturnCodeSerializer items; XML reads and writes them only through the ReturnCodes
        /// property.
        /// </summary>
        private ArrayList _returnCodes;
        private string _name = string.Empty;
        private string _description = string.Empty;
        private string _type = string.Empty;
        private string _modifiedDate = string.Empty;
        private string _defaultAction = string.Empty;
        private string _defaultActionMessage = string.Empty;

        private ReturnCodeTemplateSerializer()
        {
            _returnCodes = new ArrayList();
        }

        public static ReturnCodeTemplateSerializer GetInstance()
        {
            return new ReturnCodeTemplateSerializer();
        }

        [XmlElement("Name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [XmlElement("Description")]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        [XmlElement("Type")]
        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        [XmlElement("DefaultAction")]
        public string DefaultAction
        {
            get { return _defaultAction; }
            set { _defaultAction = value; }
        }

        [XmlElement("DefaultActionMessage")]
        public string DefaultActionMessage
        {
            get { return _defaultActionMessage; }
            set { _defaultActionMessage = value; }
        }

        /// <summary>
        /// Because XmlElement is applied to an array, the codes appear as repeated ReturnCode
        /// elements directly under the root, with no wrapper element.
        /// </summary>
        [XmlElement("ReturnCode")]
        public ReturnCodeSerializer[] ReturnCodes
        {
            // Returns a copy, so changing the returned array does not change the template; use
            // AddReturnCode to add a code.
            get
            {
                ReturnCodeSerializer[] codes = new ReturnCodeSerializer[_returnCodes.Count];
                _returnCodes.CopyTo(codes);
                return codes;
            }
            // A null value is ignored and keeps the current codes; any other array replaces them
            // all.
            set
            {
                if (value == null)
                {
                    return;
                }
                _returnCodes.Clear();
                foreach (ReturnCodeSerializer code in value)
                {
                    AddReturnCode(code);
                }
            }
        }

        public void AddReturnCode(ReturnCodeSerializer code)
        {
            _returnCodes.Add(code);
        }
    }

    /// <summary>
    /// Each field is written as an attribute. The empty-string defaults mean an attribute missing
    /// from imported XML reads as empty rather than null.
    /// </summary>
    public class ReturnCodeSerializer
    {
        [XmlAttribute("Single")]
        public string _single = string.Empty;

        [XmlAttribute("Range")]
        public string _range = string.Empty;

        [XmlAttribute("Message")]
        public string _message = string.Empty;

        [XmlAttribute("Type")]
        public string _type = string.Empty;

        public static ReturnCodeSerializer GetInstance()
        {
            return new ReturnCodeSerializer();
        }

        public static ReturnCodeSerializer GetInstance(string single, string range, string message, string type)
        {
            return new ReturnCodeSerializer(single, range, message, type);
        }

        private ReturnCodeSerializer()
        {
        }

        private ReturnCodeSerializer(string single, string range, string message, string type)
        {
            _single = single;
            _range = range;
            _message = message;
            _type = type;
        }
    }
}
