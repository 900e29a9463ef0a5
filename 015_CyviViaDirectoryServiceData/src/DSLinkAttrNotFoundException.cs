/*
 * Link-attribute exception whose reason is always the LinkAttrNotPresent resource text.
 */
namespace CyviVia.DirectoryService.Data
{
    public class DSLinkAttrNotFoundException : DSLinkAttrException
    {
        public DSLinkAttrNotFoundException()
            : base(Resource.LinkAttrNotPresent) { }
    }
}
