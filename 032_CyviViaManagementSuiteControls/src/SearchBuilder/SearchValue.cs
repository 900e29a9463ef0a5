/*
 * Pairs the text shown for an allowed search value with its id string.
 */
namespace CyviVia.ManagementSuite.Controls.SearchBuilder
{
    public class SearchValue
    {
        /// <summary>
        /// The display value
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// The id value
        /// </summary>
        public string Id { get; set; }


        public SearchValue()
        {
        }
    }
}
