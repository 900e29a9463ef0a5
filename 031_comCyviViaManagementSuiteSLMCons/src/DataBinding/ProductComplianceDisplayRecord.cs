/*
 * Holds one row of product compliance data for display. Counts and compliance are kept as
 * ready-made strings, next to the row's type and position.
 */
using System;
using System.Windows;

namespace com.CyviVia.ManagementSuite.SLM.Console.View.DataBinding
{
    public class ProductComplianceDisplayRecord
    {
        public string ProductName { get; set; }
        /// <summary>
        /// Counts are strings, so sorting these columns compares text: "10" sorts before "9".
        /// </summary>
        public string NumberSeatsConsumed { get; set; }
        public string NumberInstallations { get; set; }
        public string Compliance { get; set; }
        public string LicenseName { get; set; }
        public string LicenseOwningComputerGroupName { get; set; }
        public int Index { get; set; }
        public RowType TypeOfRow { get; set; }

        /// <summary>
        /// The row type comes before the index here, while the properties list them in the other
        /// order.
        /// </summary>
        public ProductComplianceDisplayRecord(string inProductName, string inNumberSeatsConsumed, string inNumberInstallations,
            string inCompliance, string inLicenseName, string inLicenseOwningComputerGroupName, RowType inTypeOfRow, int inIndex)
        {
            ProductName = inProductName;
            NumberSeatsConsumed = inNumberSeatsConsumed;
            NumberInstallations = inNumberInstallations;
            Compliance = inCompliance;
            LicenseName = inLicenseName;
            LicenseOwningComputerGroupName = inLicenseOwningComputerGroupName;
            TypeOfRow = inTypeOfRow;
            Index = inIndex;
        }

    }
}
