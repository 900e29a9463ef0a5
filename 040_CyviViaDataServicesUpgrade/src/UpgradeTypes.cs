/*
 * The stored codes the legacy upgrade writes and matches: the CUSTOMGROUP.TYPE of the old
 * warranty groups that become SLM computer groups, and the PRODUCT.ACTION of a discovered
 * product.
 */
namespace CyviVia.DataServices.Upgrade
{
    internal enum CustomGroupTypes
    {
        SLM_Warranty = 33
    }

    internal enum ActionTypes
    {
        Discovered = 0
    }
}
