/*
 * Link-attribute failure whose message is the localized LinkAttrException text, then a colon, the
 * given reason and a full stop.
 */
namespace CyviVia.DirectoryService.Data
{
    public class DSLinkAttrException : DSDataException
    {
        public DSLinkAttrException(string why)
            : base(string.Format("{0}: {1}.", Resource.LinkAttrException, why)) { }
        public DSLinkAttrException(string why, System.Exception inner)
            : base(string.Format("{0}: {1}.", Resource.LinkAttrException, why), inner) { }
    }
}
