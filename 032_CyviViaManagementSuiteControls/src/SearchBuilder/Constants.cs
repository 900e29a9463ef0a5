/*
 * Lowercase field type names that Criteria.FieldType compares against, after lowercasing its
 * input, to pick the allowed conditions.
 */
namespace CyviVia.ManagementSuite.Controls.SearchBuilder
{
    public class Constants
    {
        public const string FIELDTYPE_STRING = "string";
        public const string FIELDTYPE_INT = "int";
        public const string FIELDTYPE_DATETIME = "datetime";
        public const string FIELDTYPE_BOOL = "bool";
        public const string FIELDTYPE_ENUM = "enum";
    }
}
