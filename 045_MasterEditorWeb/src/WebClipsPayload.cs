using System;
using System.Runtime.Serialization;
using MasterPolicyEditorLib;


namespace MasterEditor.Web {
    /// <summary>
    /// An iOS webclip payload.
    /// </summary>
    [DataContract]
    public class WebClipsPayload : BasicPayload {

        public const string PAYLOAD_TYPE = "com.apple.webClip.managed";

        public WebClipsPayload()   : base()   {
            this.PayloadType = WebClipsPayload.PAYLOAD_TYPE;
        }
        /// <summary>
        /// Open this WebClip full screen.
        /// </summary>
        [DataMember]
        public MPEBool FullScreen {
            get;
            set;
        }

        [DataMember]
        public Byte[] Icon {
            get;
            set;
        }

        /// <summary>
        /// Is this WebClip user removable?
        /// </summary>
        [DataMember]
        public MPEBool IsRemovable {
            get;
            set;
        }

        /// <summary>
        /// Label for this WebClip.
        /// </summary>
        [DataMember]
        public MPEString Label {
            get;
            set;
        }

        /// <summary>
        /// Is the Webclip precomposed?
        /// </summary>
        [DataMember]
        public MPEBool Precomposed {
            get;
            set;
        }

        /// <summary>
        /// Target url
        /// </summary>
        [DataMember]
        public MPEString URL {
            get;
            set;
        }
    }
}
