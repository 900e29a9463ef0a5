/*
 * Namespace kinds: zero is unknown, one is a tree named by DNS name.
 */
namespace CyviVia.DirectoryService.Data
{
    public enum DSNamespaceType
    {
        NAMESPACE_UNKNOWN = 0,
        AD_TREE_BY_DNS_NAME = 1
    }
}
