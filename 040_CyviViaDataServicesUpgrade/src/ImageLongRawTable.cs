/*
 * Holds the table name, key column, binary column name and string-conversion flag that describe
 * one image or long raw column to convert.
 */
namespace CyviVia.DataServices.Upgrade
{
    /// <summary>
    /// A plain data holder with no checks; each property can be set again after construction.
    /// </summary>
    class ImageLongRawTable
    {
        /// <summary>
        /// Table name is the table that has this column type.
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// The primary key of this table.
        /// </summary>

        public string IdentityColumn { get; set; }

        /// <summary>
        /// The column name that has image or long_raw as the data type
        /// </summary>
        public string ImageLongRawColumn { get; set; }

        /// <summary>
        /// True if we will convert the blob data to a string data type.
        /// </summary>
        public bool   ConvertToString { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="TableName">Table name with image or long raw data type</param>
        /// <param name="IdentityColumn">Table's primary key column. If table doesn't have primary key, then pass in null, and we will create a unique column and then remove it</param>
        /// <param name="ImageLongRawColumn">Column name with image or long raw type</param>
        /// <param name="ConvertToString">true if you want to convert image to string types if possible</param>
        public ImageLongRawTable(string TableName, string IdentityColumn, string ImageLongRawColumn, bool ConvertToString)
        {
            // Each argument is stored as given, and a null identity column stays null; this class
            // does not create the temporary unique column described below.
            this.TableName = TableName;
            this.IdentityColumn = IdentityColumn;
            this.ImageLongRawColumn = ImageLongRawColumn;
            this.ConvertToString = ConvertToString;
        }
    }
}
