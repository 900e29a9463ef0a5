/*
 * Wraps an array of filters, which stays null until assigned.
 */
using System.Runtime.Serialization;

namespace Mobile.Public.Configurations 
{
    [DataContract]
    public class AccessPointFilterCollection
    {
        [DataMember]
        public AccessPointFilter[] Filters {get;set;}
    }
}
