/*
 * Wraps a managed web clip payload, reading and writing its settings as typed keys in the payload
 * XML that the BasicPayload base class holds. The Boolean and string properties each map onto one
 * key. Icon converts between an Image and a base64 PNG stored as a data value, and it checks size
 * and format in both directions. A web clip can be built empty, from an existing BasicPayload
 * whose XML is copied and whose type must match, or from serialized XML that goes through the same
 * type check.
 */
using System;
using System.Linq;
using System.Text;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;

namespace SolraNor
{
    /// <summary>
    /// Defines the web clip payload
    /// </summary>
    [Serializable]
    public class WebClipsPayload : BasicPayload, ISerializable
    {
        /// <summary>
        /// The payload type of Safari Web Clips
        /// </summary>
        public const String PAYLOAD_TYPE = "com.apple.webClip.managed";

        /// <summary>
        /// Initializes a new instance of "WebClipsPayload" class
        /// </summary>
        public WebClipsPayload() { }

        /// <summary>
        /// Initializes a new instance of "WebClipsPayload" class with a specified basic payload
        /// </summary>
        /// <param name="bp">A basic payload object</param>
        public WebClipsPayload(BasicPayload bp)
            : base(bp.GetXmlString())
        {
            // The base constructor has already copied bp's XML; this compares the source payload's
            // type with the fixed web clip type, so any other payload kind is rejected with
            // PayloadTypeMismatch.
            if (bp.PayloadType != this.PayloadType)
                throw new PayloadTypeMismatch("Payload type mismatch.");
        }

        /// <summary>
        /// Constructor as required when implementing ISerializable interface
        /// </summary>
        public WebClipsPayload(SerializationInfo info, StreamingContext ctxt)
            : this(new BasicPayload(info.GetString("XML")))
        { }

        /// <summary>
        /// The payload type of Safari Web Clips
        /// </summary>
        public override String PayloadType
        {
            get
            {
                // Always the constant, whatever type string the stored XML holds; the setter still
                // forwards to the base.
                return PAYLOAD_TYPE;
            }
            protected set
            {
                base.PayloadType = value;
            }
        }

        /// <summary>
        /// Set to true to display a WebClip in fullscreen mode, false otherwise
        /// </summary>
        public Boolean FullScreen
        {
            get
            {
                return GetBoolValue("FullScreen");
            }
            set
            {
                SetBoolValue("FullScreen", value);
            }
        }

        /// <summary>
        /// Determines whether the icon has an effect applied to it by the system
        /// </summary>
        public Boolean Precomposed
        {
            get
            {
                return GetBoolValue("Precomposed");
            }
            set
            {
                SetBoolValue("Precomposed", value);
            }
        }

        /// <summary>
        /// Determines whether the user can remove the Web Clip
        /// </summary>
        public Boolean IsRemovable
        {
            get
            {
                return GetBoolValue("IsRemovable");
            }
            set
            {
                SetBoolValue("IsRemovable", value);
            }
        }

        /// <summary>
        /// The display name of the web clip
        /// </summary>
        public String Label
        {
            get
            {
                return GetStringValue("Label");
            }
            set
            {
                SetStringValue("Label", value);
            }
        }

        /// <summary>
        /// The URL used when the user taps on a Web Clip. Should begin with http or https.
        /// </summary>
        public String URL
        {
            get
            {
                return GetStringValue("URL");
            }
            set
            {
                SetStringValue("URL", value);
            }
        }

        /// <summary>
        /// Provides the icon image
        /// </summary>
        public Image Icon
        {
            get
            {
                // Carriage returns, line feeds and tabs are stripped from the stored text before
                // base64 decoding, so line-wrapped or indented data decodes as one continuous
                // string.
                Image IconImage = MakeImageFromBase64(GetCustomValue("Icon").Replace("\r", String.Empty).Replace("\n", String.Empty).Replace("\t", String.Empty));
                // Only an image exactly 59 pixels wide and 60 high that was decoded from PNG data
                // is returned; any other stored image raises FormatException rather than being
                // resized.
                if (IconImage.Size.Height == 60 && IconImage.Size.Width == 59 && IconImage.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.Png.Guid)
                    return IconImage;
                else
                {
                    IconImage.Dispose();
                    throw new FormatException("Icon contains an invalid value. Only images in PNG format with a height of 60 pixels and a width of 59 pixels are supported.");
                }
            }
            set
            {
                // The same 59 by 60 PNG rule applies on write; RawFormat reflects the format the
                // image was loaded from, so an image loaded from a PNG file or stream passes while
                // one from another source format fails even at the right size.
                if (value.Size.Height == 60 && value.Size.Width == 59 && value.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.Png.Guid)
                    SetCustomValue("Icon", "data", MakeBase64FromImage(value));
                else
                    throw new FormatException("The image contains an unsupported format. Only images in PNG format with a height of 60 pixels and a width of 59 pixels are supported.");
            }
        }

        private String MakeBase64FromImage(Image Image)
        {
            MemoryStream ms = new MemoryStream();
            // The image is re-encoded as PNG into memory, so the stored bytes are always PNG;
            // those bytes are then passed to MakeBase64 with the arguments 4 and 52.
            Image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            return MakeBase64(ms.ToArray(), 4, 52);
        }

        private Image MakeImageFromBase64(String Base64)
        {
            MemoryStream ms = new MemoryStream(Convert.FromBase64String(Base64));
            // Image.FromStream decodes the bytes and records their format in RawFormat, which the
            // Icon getter then checks.
            return Image.FromStream(ms);
        }

    }
}
