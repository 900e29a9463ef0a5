/*
 * Powers of two that can be OR-combined: three search scopes plus attribute-scoped query.
 */
namespace CyviVia.DirectoryService.Data
{
    public enum LdapSavedQueryFlags
    {
        IncludeBase = 1,
        IncludeOneLevel = 2,
        IncludeSubtree = 4,
        AttributeScopedQuery = 8,
        // A query saved in the old fixed form carries none of the flags.
        OLDSTYLE = 0
    }
}
