/*
 * Stores one chosen list index. The root and user certificate subclasses add nothing, but their
 * type tells which list the index belongs to.
 */
using System.Runtime.Serialization;

namespace Mobile.Public.Configurations
{
    [DataContract]
    public abstract class IndexSelection
    {
        /// <summary>
        /// Leaves ChosenIndex at 0. Serializers and the subclasses' parameterless constructors use
        /// this constructor.
        /// </summary>
        public IndexSelection()
        {
        }
        public IndexSelection(int arg)
        {
            ChosenIndex = arg;
        }
        
        [DataMember]
        public int ChosenIndex { get; set; }
    }

    [DataContract]
    public class RootCertSelection : IndexSelection
    {
        public RootCertSelection()
            : base()
        {
        }
        public RootCertSelection(int arg) 
            : base(arg)
        {
        }
    }

    [DataContract]
    public class UserCertSelection : IndexSelection
    {
        public UserCertSelection()
            : base()
        {
        }
        public UserCertSelection(int arg)
            : base(arg)
        {
        }
    }
}
