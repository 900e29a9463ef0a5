/*
 * Entry reference kinds: zero is unknown, then GUID-based and distinguished-name-based.
 */
namespace CyviVia.DirectoryService.Data
{
    public enum DSEntryType
    {
        ENTRY_UNKNOWN = 0,
        AD_OBJECT_GUID = 1,
        GENERIC_DN = 2
    }
}
