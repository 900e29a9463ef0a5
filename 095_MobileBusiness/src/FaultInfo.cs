using System;
using System.IO;
using System.Runtime.Serialization;
using Commands.Public;

namespace Mobile.Business
{
    /// <summary>
    /// Class to define the incomming fault parameter
    /// </summary>
    [DataContract]
    public class FaultInfo
    {
        [DataMember]
        private ResourceStringData _prettyMessage;
        [DataMember]
        private string _exceptionString;
        [DataMember]
        private string _technicalMessage;

        /// <summary>
        /// The form 018's handler service raises its faults with: no technical message.
        /// </summary>
        public FaultInfo(ResourceStringData prettyMessage, string exceptionString)
            : this(prettyMessage, exceptionString, null)
        {
        }

        public FaultInfo(ResourceStringData prettyMessage, string exceptionString, string technicalMessage)
        {
            _prettyMessage = prettyMessage;
            _exceptionString = exceptionString == null ? "" : exceptionString;
            _technicalMessage = technicalMessage == null ? "" : technicalMessage;
        }

        /// <summary>
        /// getter - returns the string resource data
        /// </summary>
        public ResourceStringData PrettyMessage
        {
            get { return _prettyMessage; }
        }

        /// <summary>
        /// getter - returns the exception string
        /// </summary>
        public string ExceptionString
        {
            get { return _exceptionString; }            
        }

        /// <summary>
        /// getter - returns the technical message
        /// </summary>
        public string TechnicalMessage
        {
            get { return _technicalMessage; }            
        }
 
    }

    /// <summary>
    /// Class to define the FaultInfo exceptions
    /// </summary>
    [Serializable]
    public class FaultInfoException : Exception
    {
        [NonSerialized]
        private FaultInfo _faultInfo;  
       
        /// <summary>
        /// constructor - uses the exception string as the message
        /// </summary>
        /// <param name="faultInfo">Faulting info object</param>
        public FaultInfoException(FaultInfo faultInfo) :
            base(faultInfo.ExceptionString)
        {
            _faultInfo = faultInfo;
        }

        /// <summary>
        /// constructor - uses a base class constructor
        /// </summary>
        /// <param name="faultInfo">Faulting info object</param>
        /// <param name="innerException">inner exception to send to the base constructor</param>
        public FaultInfoException(FaultInfo faultInfo, Exception innerException) : base(faultInfo.TechnicalMessage, innerException)
        {
            _faultInfo = faultInfo;
        }

        /// <summary>
        /// constructor - uses a base class constructor
        /// </summary>
        /// <param name="faultInfo">Faulting info object</param>
        /// <param name="info">serialization info to send to the base constructor</param>
        /// <param name="context">streaming context to send to the base constructor</param>
        public FaultInfoException(FaultInfo faultInfo, SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            _faultInfo = faultInfo;
        }

        /// <summary>
        /// constructor - restores the exception and its fault info from serialized data
        /// </summary>
        /// <param name="info">serialization info to send to the base constructor</param>
        /// <param name="context">streaming context to send to the base constructor</param>
        protected FaultInfoException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            byte[] data = (byte[])info.GetValue("FaultInfo", typeof(byte[]));
            if (data != null)
            {
                using (MemoryStream stream = new MemoryStream(data))
                {
                    _faultInfo = (FaultInfo)new DataContractSerializer(typeof(FaultInfo)).ReadObject(stream);
                }
            }
        }

        /// <summary>
        /// stores the exception and its fault info for serialization
        /// </summary>
        /// <param name="info">serialization info to fill</param>
        /// <param name="context">streaming context</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            byte[] data = null;
            if (_faultInfo != null)
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    new DataContractSerializer(typeof(FaultInfo)).WriteObject(stream, _faultInfo);
                    data = stream.ToArray();
                }
            }
            info.AddValue("FaultInfo", data, typeof(byte[]));
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// public getter - getter to retrieve any FaultInformation
        /// </summary>
        public FaultInfo FaultInformation
        { 
            get { return _faultInfo; } 
        }
    }
}
