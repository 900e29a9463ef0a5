/*
 * Carries a resource string id and its format arguments across data contracts, so a client can
 * build a readable message; ToString flattens both into one diagnostic line.
 */
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace Commands.Public
{
    [DataContract]
    public class ResourceStringData
    {
        /// <summary>
        /// Serialized through this field rather than the property, so a missing value deserializes
        /// as null.
        /// </summary>
        [DataMember]
        private string[] _formatParameters;

        public ResourceStringData()
        {
        }
        public ResourceStringData(string formatStringID, params string[] formatParameters)
        {
            ResxIdFormat = formatStringID;
            _formatParameters = formatParameters;
        }
        [DataMember]
        public string ResxIdFormat {get;
            set;
        }
        public string[] ResxIdFormatParameters
        {
            get
            {
                // A null array becomes an empty one, so callers can loop without a null check.
                if (_formatParameters == null)
                {
                    return new string[] { }; ;
                }
                return _formatParameters;
            }
            set
            {
                _formatParameters = value;
            }
        }
        public override string ToString()
        {
            var ret = new StringBuilder(
                string.Format("FormatID={0}", ResxIdFormat));
            var parameters = ResxIdFormatParameters;
            for (var i = 0;
                i < parameters.Count();
                i++)
            {
                // Id "Err" with parameters "a" and "b" gives "FormatID=Err;Parameter 0=a;Parameter
                // 1=b".
                ret.AppendFormat(";Parameter {0}={1}",
                    i, parameters[i]);
            }
            return ret.ToString();
        }
    }
}
