/*
 * Names the three perspectives: products, computers and licences.
 */
namespace com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates
{
    public enum PerspectiveEnum
    {
        Product,
        Computer,
        License
    }
}
