/*
 * Holds one row of the licence-details grid as settable properties for data binding, filled all at
 * once by a constructor that copies each argument to the matching property.
 */
#region using directives

using System;

#endregion

namespace com.CyviVia.ManagementSuite.SLM.Console.View.DataBinding
{
    /// <summary>
    /// A row displayed in the License Details grid.
    /// </summary>
    public class LicenseDetailsDisplayRecord
    {
        public string LicenseName { get; set; }
        /// <summary>
        /// Seat counts are kept as strings, so they show exactly as the caller formatted them, and
        /// any arithmetic or numeric sorting needs parsing first.
        /// </summary>
        public string NumberSeatsPurchased { get; set; }
        public string NumberSeatsUsed { get; set; }
        public string NumberSeatsUnused { get; set; }
        public string Vendor { get; set; }
        public string ManufacturerName { get; set; }
        public string LicenseOwningComputerGroupName { get; set; }
        public string CoveredProductAssociationName { get; set; }
        /// <summary>
        /// Passed in as given; nothing in this class derives it from the other fields.
        /// </summary>
        public bool HasNonCompliantProduct { get; set; }
        /// <summary>
        /// Caller-supplied position value, stored as is with no range check.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Arguments map one-to-one, in order, onto the properties above; no argument is checked
        /// for null.
        /// </summary>
        public LicenseDetailsDisplayRecord(string inLicenseName,
                                        string inNumberSeatsPurchased,
                                        string inNumberSeatsUsed,
                                        string inNumberSeatsUnused,
                                        string inVendor,
                                        string inManufacturerName,
                                        string inLicenseOwningComputerGroupName,
                                        string inCoveredProductAssociationName,
                                        bool inHasNonCompliantProduct,
                                        int inIndex)
        {
            this.LicenseName = inLicenseName;
            this.NumberSeatsPurchased = inNumberSeatsPurchased;
            this.NumberSeatsUsed = inNumberSeatsUsed;
            this.NumberSeatsUnused = inNumberSeatsUnused;
            this.Vendor = inVendor;
            this.ManufacturerName = inManufacturerName;
            this.LicenseOwningComputerGroupName = inLicenseOwningComputerGroupName;
            this.CoveredProductAssociationName = inCoveredProductAssociationName;
            this.HasNonCompliantProduct = inHasNonCompliantProduct;
            this.Index = inIndex;
        }
    }
}
