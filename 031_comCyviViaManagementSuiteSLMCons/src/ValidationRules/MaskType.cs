/*
 * Names the mask kinds an input can use: Any, Integer, Decimal.
 */
namespace com.CyviVia.ManagementSuite.SLM.Console.View.ValidationRules
{
    public enum MaskType
    {
        Any,
        Integer,
        Decimal
    }
}
