/*
 * Link-attribute exception whose reason is always the LinkAttrNotValid resource text.
 */
namespace CyviVia.DirectoryService.Data
{
    public class DSLinkAttrInvalidException : DSLinkAttrException
    {
        public DSLinkAttrInvalidException()
            : base(Resource.LinkAttrNotValid) { }
    }

}
