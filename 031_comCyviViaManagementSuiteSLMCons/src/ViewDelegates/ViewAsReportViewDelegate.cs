/*
 * Turns the list the console is currently showing into a report. GetViewAsReport() opens a modal
 * dialog pre-filled with a title from MakeTitleString and a description from
 * MakeDescriptionString, which read the selected perspective, the selected tab and the current
 * filter selections. If the user confirms, the two-argument overload runs. It uses the parent
 * form's perspective and tab flags to pick one of five table builders, then passes that table, the
 * title and the description to the report service. Each builder copies the items of one list view
 * into a DataTable keyed by localized header strings, using the shared MakeNotNull helper for
 * empty values.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

using System.ServiceModel;
using System.Runtime.Remoting.Channels;
using System.ComponentModel;

using System.Data;

using DataTable = System.Data.DataTable;
using DataRow = System.Data.DataRow;
using DataColumn = System.Data.DataColumn;

using Slices;

using com.CyviVia.ManagementSuite.SLM.Console.Model;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;
using com.CyviVia.ManagementSuite.SLM.Console.View.WidgetNavigators;
using com.CyviVia.ManagementSuite.SLM.Console.View.DelegateInterfaces;
using com.CyviVia.ManagementSuite.SLM.Console.View.DataBinding;

using com.CyviVia.ManagementSuite.SLM.Console.View.Properties;

namespace com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates
{
    /// <summary>
    /// Holds no state of its own: every value it reports is read at call time from UIContainer,
    /// UIbase and the widget view delegates supplied by the base class.
    /// </summary>
    public class ViewAsReportViewDelegate : SLMViewDelegate, IViewAsReportViewDelegate
    {
        /// <summary>
        /// Hands the form to the base class, which is where UIContainer, UIbase and SLMController
        /// come from.
        /// </summary>
        public ViewAsReportViewDelegate(SLM_form SLMForm)
            : base(SLMForm)
        {
        }

        /// <summary>
        /// Entry point for the interactive path: pre-fills the dialog, shows it modally and only
        /// continues when the user confirms.
        /// </summary>
        public void GetViewAsReport()
        {
            // Open dialog box to enter Report name
            See_Report reportDialog = new See_Report() ;
            // The title and description are computed before the dialog opens, so they describe the
            // perspective, tab and filters selected at the moment of the request.
            reportDialog.TitleTextBox.Text = MakeTitleString() ;
            reportDialog.DescriptionTextBox.Text = MakeDescriptionString() ;
            reportDialog.TitleTextBox.Focus();
            reportDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // The dialog is a WPF window but its owner is the form's native handle, so
            // WindowInteropHelper links the two and the dialog stays tied to the console window
            // while it is open.
            var wih = new WindowInteropHelper(reportDialog);
            wih.Owner = UIContainer.Handle;
            // ShowDialog blocks until the dialog closes and returns a nullable bool.
            bool? results = reportDialog.ShowDialog() ;

            // Only an explicit true counts as OK; false and null (cancel or a plain close) end the
            // method without building anything.
            if (results == true)
            {
                // User pressed OK - get Report name entered
                string reportTitle = string.Empty ;
                // Whatever the user typed replaces the pre-filled text, including an empty title.
                reportTitle = reportDialog.TitleTextBox.Text.ToString() ;

                string reportDescription = string.Empty ;
                reportDescription = reportDialog.DescriptionTextBox.Text.ToString() ;

                GetViewAsReport(reportTitle, reportDescription) ;
            }
        }

        /// <summary>
        /// Can also be called directly with a ready-made title and description; it builds the table
        /// from the current view and always calls the report service, even when no table was built.
        /// </summary>
        public void GetViewAsReport(string name, string description)
        {
            // Stays null when none of the branches below matches, for example product perspective
            // with neither the usage nor the detail tab selected, and null is then passed on to
            // ViewAsReport.
            DataTable dataTable = null;


            // The branches are tested in order and the first match wins. These flags are read from
            // SLMBase.parentForm, while the title and description read the same-named flags from
            // UIContainer.
            if (UIContainer.SLMBase.parentForm.IsProductPerspectiveSelected && UIContainer.SLMBase.parentForm.IsProductUsageTabSelected)
            {
                dataTable = GetProductUsageDataTable();
            }
            else if (UIContainer.SLMBase.parentForm.IsProductPerspectiveSelected && UIContainer.SLMBase.parentForm.IsProductDetailTabSelected)
            {
                dataTable = GetProductDataTable();
            }
            else if (UIContainer.SLMBase.parentForm.IsComputerPerspectiveSelected)
            {
                // The computer perspective has only one table shape, so no tab flag is checked
                // here.
                dataTable = GetComputerDataTable(); 
            }
            else if (UIContainer.SLMBase.parentForm.IsLicensePerspectiveSelected && UIContainer.SLMBase.parentForm.IsLicenseDetailTabSelected)
            {
                dataTable = GetLicenseDataTable();
            }
            else if (UIContainer.SLMBase.parentForm.IsLicensePerspectiveSelected && UIContainer.SLMBase.parentForm.IsLicenseComplianceTabSelected)
            {
                dataTable = GetComplianceDataTable();
            }

            SLMController.GetReportService().ViewAsReport(name, description, dataTable);
        }

        /// <summary>
        /// One row per ComputerUsage item in the product-oriented usage list, in the order the list
        /// view currently holds its items, so the report follows the on-screen order.
        /// </summary>
        private DataTable GetProductUsageDataTable()
        {
            // Each column's localized header text is both its caption and the key used to fill
            // cells, so two headers resolving to the same text would make Columns.Add throw a
            // DuplicateNameException.
            var dataTable = new DataTable();

            string productColumnHeaderString = UIContainer.getString("SLM.viewAsReport.product");
            string manufacturerColumnHeaderString = UIContainer.getString("SLM.viewAsReport.manufacturer");
            string computerColumnHeaderString = UIContainer.getString("SLM.viewAsReport.computer");
            string primaryUserColumnHeaderString = UIContainer.getString("SLM.viewAsReport.primaryUser");
            string lastUsedColumnHeaderString = UIContainer.getString("SLM.viewAsReport.lastUsed");
            string executionsColumnHeaderString = UIContainer.getString("SLM.viewAsReport.launches");
            string durationColumnHeaderString = UIContainer.getString("SLM.viewAsReport.minutesUsed");

            // The order of these Add calls fixes the column order of the report: product first,
            // then manufacturer, computer, user, last use and the two counters.
            dataTable.Columns.Add(new DataColumn(productColumnHeaderString, typeof(string)));
            dataTable.Columns.Add(new DataColumn(manufacturerColumnHeaderString, typeof(string)));
            dataTable.Columns.Add(new DataColumn(computerColumnHeaderString, typeof(string)));
            dataTable.Columns.Add(new DataColumn(primaryUserColumnHeaderString, typeof(string)));
            dataTable.Columns.Add(new DataColumn(lastUsedColumnHeaderString, typeof(DateTime)));
            dataTable.Columns.Add(new DataColumn(executionsColumnHeaderString, typeof(int)));
            dataTable.Columns.Add(new DataColumn(durationColumnHeaderString, typeof(int)));

            // The foreach casts every item to ComputerUsage, so the list view must hold only that
            // type when this view is active.
            foreach (ComputerUsage pUsage in UIbase.ProductUsageProductListView.Items)
            {
                DataRow dataRow = dataTable.NewRow();

                dataRow[productColumnHeaderString] = MakeNotNull(pUsage.Product.Name);
                dataRow[manufacturerColumnHeaderString] = MakeNotNull(pUsage.Product.Manufacturer.Name);
                dataRow[computerColumnHeaderString] = MakeNotNull(pUsage.Computer.Name);
                dataRow[primaryUserColumnHeaderString] = MakeNotNull(pUsage.Computer.PrimaryUser);
                // LastUsed is a nullable value; boxing an empty one gives null, which MakeNotNull
                // turns into DBNull.Value, so this reference comparison is true exactly when there
                // is no last-use time.
                if (MakeNotNull(pUsage.LastUsed) == DBNull.Value)
                {
                    dataRow[lastUsedColumnHeaderString] = DBNull.Value;
                }
                else
                {
                    // Writes the text form of the time into the DateTime column, unlike
                    // GetComputerDataTable, which stores the value itself.
                    dataRow[lastUsedColumnHeaderString] = pUsage.LastUsed.Value.ToString();
                }
                dataRow[executionsColumnHeaderString] = Convert.ToInt32(MakeNotNull(pUsage.Executions));
                dataRow[durationColumnHeaderString] = Convert.ToInt32(MakeNotNull(pUsage.Duration));

                dataTable.Rows.Add(dataRow);
            }

            return dataTable;
        }

        /// <summary>
        /// Three string columns per ProductSlice in the product detail list, with missing names or
        /// versions left as DBNull.
        /// </summary>
        private DataTable GetProductDataTable()
        {
            var dataTable = new DataTable();

            string productColumnHeaderString = UIContainer.getString("SLM.viewAsReport.product");
            string versionColumnHeaderString = UIContainer.getString("SLM.viewAsReport.version");
            string manufacturerColumnHeaderString = UIContainer.getString("SLM.viewAsReport.manufacturer");

            dataTable.Columns.Add(new DataColumn(productColumnHeaderString, typeof(string)));
            dataTable.Columns.Add(new DataColumn(versionColumnHeaderString, typeof(string)));
            dataTable.Columns.Add(new DataColumn(manufacturerColumnHeaderString, typeof(string)));

            foreach (ProductSlice Product in UIbase.ProductPanelListView.Items)
            {
                DataRow dataRow = dataTable.NewRow();

                dataRow[productColumnHeaderString] = MakeNotNull(Product.Name);
                dataRow[versionColumnHeaderString] = MakeNotNull(Product.Version);
                dataRow[manufacturerColumnHeaderString] = MakeNotNull(Product.Manufacturer.Name);
                
                dataTable.Rows.Add(dataRow);
            }

            return dataTable;
        }

        /// <summary>
        /// Shared by every table builder: a null reference becomes DBNull.Value, the marker
        /// DataTable uses for an empty cell, and anything else is returned unchanged. For example,
        /// a product with no version yields DBNull in the version cell rather than a null
        /// reference.
        /// </summary>
        private object MakeNotNull(object obj)
        {
            if (obj == null)
            {
                return DBNull.Value;
            }
            return obj;
        }

        /// <summary>
        /// Same data and columns as the product usage table, but read from the computer-oriented
        /// list view and laid out with computer and primary user first.
        /// </summary>
        private DataTable GetComputerDataTable()
        {
            var dataTable = new DataTable();

            string productColumnHeaderString = UIContainer.getString("SLM.viewAsReport.product");
            string manufacturerColumnHeaderString = UIContainer.getString("SLM.viewAsReport.manufacturer");
            string computerColumnHeaderString = UIContainer.getString("SLM.viewAsReport.computer");
            string primaryUserColumnHeaderString = UIContainer.getString("SLM.viewAsReport.primaryUser");
            string lastUsedColumnHeaderString = UIContainer.getString("SLM.viewAsReport.lastUsed");
            string executionsColumnHeaderString = UIContainer.getString("SLM.viewAsReport.launches");
            string durationColumnHeaderString = UIContainer.getString("SLM.viewAsReport.minutesUsed");

            // Cells below are assigned by column name, so the assignment order inside the loop is
            // irrelevant; only these Add calls decide the layout.
            dataTable.Columns.Add(new DataColumn(computerColumnHeaderString, typeof(string)));
            dataTable.Columns.Add(new DataColumn(primaryUserColumnHeaderString, typeof(string)));
            dataTable.Columns.Add(new DataColumn(productColumnHeaderString, typeof(string)));
            dataTable.Columns.Add(new DataColumn(manufacturerColumnHeaderString, typeof(string)));
            dataTable.Columns.Add(new DataColumn(lastUsedColumnHeaderString, typeof(DateTime)));
            dataTable.Columns.Add(new DataColumn(executionsColumnHeaderString, typeof(int)));
            dataTable.Columns.Add(new DataColumn(durationColumnHeaderString, typeof(int)));

            foreach (ComputerUsage pUsage in UIbase.ProductUsageComputerListView.Items)
            {
                DataRow dataRow = dataTable.NewRow();

                dataRow[computerColumnHeaderString] = MakeNotNull(pUsage.Computer.Name);
                dataRow[manufacturerColumnHeaderString] = MakeNotNull(pUsage.Product.Manufacturer.Name);
                dataRow[executionsColumnHeaderString] = Convert.ToInt32(MakeNotNull(pUsage.Executions));
                // Unlike the product usage table, the nullable time is stored directly, with
                // DBNull standing in when it is empty.
                dataRow[lastUsedColumnHeaderString] = MakeNotNull(pUsage.LastUsed);
                dataRow[primaryUserColumnHeaderString] = MakeNotNull(pUsage.Computer.PrimaryUser);
                dataRow[durationColumnHeaderString] = Convert.ToInt32(MakeNotNull(pUsage.Duration));
                dataRow[productColumnHeaderString] = MakeNotNull(pUsage.Product.Name);

                dataTable.Rows.Add(dataRow);
            }

            return dataTable;
        }

        /// <summary>
        /// One row per LicenseSlice in the license list, showing counts and the associated products
        /// and computer group.
        /// </summary>
        private DataTable GetLicenseDataTable()
        {
            var dataTable = new DataTable();

            string nameColumnHeaderString = UIContainer.getString("SLM.viewAsReport.name");
            string vendorColumnHeaderString = UIContainer.getString("SLM.viewAsReport.vendor");
            string primaryProductColumnHeaderString = UIContainer.getString("SLM.viewAsReport.primaryProduct");
            string secondaryProductColumnHeaderString = UIContainer.getString("SLM.viewAsReport.secondaryProduct");
            string numberDefinedColumnHeaderString = UIContainer.getString("SLM.viewAsReport.numberDefined");
            string numberUnusedColumnHeaderString = UIContainer.getString("SLM.viewAsReport.numberUnused");
            string manufacturerColumnHeaderString = UIContainer.getString("SLM.viewAsReport.manufacturer");
            string groupColumnHeaderString = UIContainer.getString("SLM.viewAsReport.computerGroup");

            // Report order is name, the two counts, vendor, computer group, then primary and
            // secondary product.
            dataTable.Columns.Add(new DataColumn(nameColumnHeaderString, typeof(string)));
            dataTable.Columns.Add(new DataColumn(numberDefinedColumnHeaderString, typeof(int)));
            dataTable.Columns.Add(new DataColumn(numberUnusedColumnHeaderString, typeof(int)));
            dataTable.Columns.Add(new DataColumn(vendorColumnHeaderString, typeof(string)));
            dataTable.Columns.Add(new DataColumn(groupColumnHeaderString, typeof(string))); ;
            dataTable.Columns.Add(new DataColumn(primaryProductColumnHeaderString, typeof(string)));
            dataTable.Columns.Add(new DataColumn(secondaryProductColumnHeaderString, typeof(string)));

            foreach (LicenseSlice License in UIbase.LicensePanelListView.Items)
            {
                DataRow dataRow = dataTable.NewRow();

                dataRow[nameColumnHeaderString] = MakeNotNull(License.Name);
                dataRow[vendorColumnHeaderString] = MakeNotNull(License.Vendor);
                dataRow[primaryProductColumnHeaderString] = MakeNotNull(License.ProductAssociationName);
                dataRow[secondaryProductColumnHeaderString] = MakeNotNull(License.SecondaryProductName);
                // The two count columns are int-typed, so the values pass through MakeNotNull and
                // are stored as given, or as DBNull when missing.
                dataRow[numberDefinedColumnHeaderString] = MakeNotNull(License.NumberDefined);
                dataRow[numberUnusedColumnHeaderString] = MakeNotNull(License.NumberUnused);
                dataRow[groupColumnHeaderString] = MakeNotNull(License.ComputerGroupName);
                
                dataTable.Rows.Add(dataRow);
            }

            return dataTable;
        }

        /// <summary>
        /// Copies the compliance list, in which each license definition row is followed by its
        /// product rows, and separates the groups visually.
        /// </summary>
        private DataTable GetComplianceDataTable()
        {
            var dataTable = new DataTable();

            string productColumnHeaderString = UIContainer.getString("SLM.viewAsReport.CoveredProduct");
            string complianceColumnHeaderString = UIContainer.getString("SLM.viewAsReport.Compliance");
            string installColumnHeaderString = UIContainer.getString("SLM.viewAsReport.Installations");
            string licensesColumnHeaderString = UIContainer.getString("SLM.viewAsReport.LicensesConsumed");
            string licenseColumnHeaderString = UIContainer.getString("SLM.viewAsReport.LicenseAndGroup");

            // All five columns are string-typed, which lets the separator rows hold newline text
            // in every cell while the counts are stored as text.
            dataTable.Columns.Add(new DataColumn(productColumnHeaderString, typeof(string)));
            dataTable.Columns.Add(new DataColumn(complianceColumnHeaderString, typeof(string)));
            dataTable.Columns.Add(new DataColumn(installColumnHeaderString, typeof(string)));
            dataTable.Columns.Add(new DataColumn(licensesColumnHeaderString, typeof(string)));
            dataTable.Columns.Add(new DataColumn(licenseColumnHeaderString, typeof(string)));

            // True only until the first record has been written, so no separator is placed above
            // the first group.
            bool definitionRow = true;

            foreach (ProductComplianceDisplayRecord complianceItem in UIbase.LicensePanelComplianceListView.Items)
            {
                // A separator row is added before every definition record except the first record
                // processed. For example, records D1, P, P, D2, P produce D1, P, P, blank, D2, P.
                if((complianceItem.TypeOfRow == RowType.LICENSE_ROW) && !definitionRow)
                {
                    DataRow blankRow = dataTable.NewRow();

                    // Every cell of the separator holds a newline rather than DBNull, so the row
                    // is still emitted as a visible blank line.
                    blankRow[productColumnHeaderString] = "\n";
                    blankRow[complianceColumnHeaderString] = "\n";
                    blankRow[installColumnHeaderString] = "\n";
                    blankRow[licensesColumnHeaderString] = "\n";
                    blankRow[licenseColumnHeaderString] = "\n";

                    dataTable.Rows.Add(blankRow);

                }

                DataRow dataRow = dataTable.NewRow();

                dataRow[productColumnHeaderString] = MakeNotNull(complianceItem.ProductName);
                dataRow[complianceColumnHeaderString] = MakeNotNull(complianceItem.Compliance);
                dataRow[installColumnHeaderString] = MakeNotNull(complianceItem.NumberInstallations);
                dataRow[licensesColumnHeaderString] = MakeNotNull(complianceItem.NumberSeatsConsumed);
                dataRow[licenseColumnHeaderString] = MakeNotNull(complianceItem.LicenseName);

                dataTable.Rows.Add(dataRow);
                // Cleared after any record, so even if the list does not start with a definition,
                // every definition that follows still gets a separator.
                definitionRow = false;
            }

            return dataTable;
        }

        /// <summary>
        /// Picks the default report title from the selected perspective and tab; the same string is
        /// returned for every tab of the license perspective.
        /// </summary>
        private String MakeTitleString()
        {
            // Returned unchanged when nothing matches, such as the product perspective with
            // neither tab selected, so the dialog then opens with an empty title.
            string reportType = "";

            if (UIContainer.IsProductPerspectiveSelected)
            {
                if (UIContainer.IsProductDetailTabSelected)
                {
                    reportType = Resources.ProductDetailsReport;
                }
                else if (UIContainer.IsProductUsageTabSelected)
                {
                    reportType = Resources.ProductOrientedProductUsageReport;
                }
            }
            else if (UIContainer.IsComputerPerspectiveSelected)
            {
                reportType = Resources.ComputerOrientedProductUsageReport;
            }
            else if (UIContainer.IsLicensePerspectiveSelected)
            {
                reportType = Resources.LicensesAndAllocationsReport;
            }

            return reportType;
        }

        /// <summary>
        /// Builds the default description as a preamble line, then a newline, then a heading and
        /// the bracketed filter text for the view. It returns an empty string when no perspective
        /// branch matches.
        /// </summary>
        private String MakeDescriptionString()
        {
            string preamble = string.Empty;
            string reportType = string.Empty;
            // Resources.Filters is the default heading because most branches describe two filters;
            // only the product detail branch replaces it.
            string reportHeading = Resources.Filters;
            string productFilterDescription = string.Empty;
            string computerFilterDescription = string.Empty;
            string licenseFilterDescription = string.Empty;

            if (UIContainer.IsProductPerspectiveSelected)
            {
                // Get product filter criteria info
                productFilterDescription = GetProductFilterString();

                if (UIContainer.IsProductDetailTabSelected)
                {
                    // Product details use only the product filter, so the single-filter heading
                    // and format string are used instead.
                    reportHeading = Resources.Filter;
                    preamble = Resources.ProductDetailsReportDescription_Preamble + "\n" + reportHeading + " " +
                        string.Format(Resources.Description_BracketedFilter, productFilterDescription);
                }
                else if (UIContainer.IsProductUsageTabSelected)
                {
                    // Get computer filter criteria info
                    computerFilterDescription = GetComputerFilterString();

                    // The first filter in the pair follows the perspective: product before
                    // computer here.
                    preamble = Resources.UsageReportDescription_Preamble + "\n" + reportHeading + " " +
                        string.Format(Resources.Description_BracketedFilterPair, productFilterDescription, computerFilterDescription);
                }
            }
            else if (UIContainer.IsComputerPerspectiveSelected)
            {
                // Get product filter criteria info
                productFilterDescription = GetProductFilterString();

                // Get computer filter criteria info
                computerFilterDescription = GetComputerFilterString();

                // The order is reversed from the product usage branch: the computer filter comes
                // first because it drives this perspective.
                preamble = Resources.UsageReportDescription_Preamble + "\n" + reportHeading + " " +
                    string.Format(Resources.Description_BracketedFilterPair, computerFilterDescription, productFilterDescription);
            }
            else if (UIContainer.IsLicensePerspectiveSelected)
            {
                // Get license filter criteria info
                licenseFilterDescription = GetLicenseFilterString();

                // Get computer filter criteria info
                computerFilterDescription = GetComputerFilterString();

                // The license filter comes first and the computer filter second; this applies to
                // both license tabs.
                preamble = Resources.LicenseReportDescription_Preamble + "\n" + reportHeading + " " +
                    string.Format(Resources.Description_BracketedFilterPair, licenseFilterDescription, computerFilterDescription);
            }

            return preamble;
        }

        /// <summary>
        /// Describes the product widget's current selection. The type tests run in order and the
        /// first match wins, so a selection that passes several tests gets the earliest
        /// description; an unmatched type yields an empty string.
        /// </summary>
        private string GetProductFilterString()
        {
            string productFilterDescription = string.Empty;

            // Find out which Product filter is set and assign a productFilterDescription string indicating the filter criteria
            IChevronWidgetSelectable productFilter = UIContainer.productWidgetViewDelegate.CurrentSelection;
            // CurrentSelection is dereferenced directly here, so a selection must exist whenever a
            // description is built.
            Type productFilterType = productFilter.GetType();

            if (typeof(RootNavigator).IsAssignableFrom(productFilterType))
            {
                productFilterDescription = Resources.AllProducts;
            }
            else if (typeof(SuperProductGroup).IsAssignableFrom(productFilterType))
            {
                // The name is read through the AElementSlice base type, as in the other branches,
                // and inserted into the super-group format string.
                productFilterDescription = string.Format(Resources.SuperGroupName, ((AElementSlice)(productFilter as SuperProductGroup)).Name);
            }
            else if (typeof(ProductGroup).IsAssignableFrom(productFilterType))
            {
                ProductGroup productGroup = productFilter as ProductGroup;
                // Only CUSTOM is labelled Custom; every other group type, including any further
                // enum value, is labelled Automatic.
                string type = productGroup.GroupType == GroupTypeEnum.CUSTOM ? Resources.Custom : Resources.Automatic;
                // The += starts from the empty string, so the result equals the formatted text
                // alone.
                productFilterDescription += string.Format(Resources.ProductGroupName, type, ((AElementSlice)productGroup).Name);
            }
            else if (typeof(ProductSlice).IsAssignableFrom(productFilterType))
            {
                ProductSlice productSlice = productFilter as ProductSlice;
                // Products are classified by their provenance rather than a group type, using the
                // same rule: CUSTOM gives Custom and anything else gives Automatic.
                string type = productSlice.Provenance == ProvenanceEnum.CUSTOM ? Resources.Custom : Resources.Automatic;
                productFilterDescription += string.Format(Resources.ProductName, type, ((AElementSlice)productSlice).Name);
            }

            return productFilterDescription;
        }

        /// <summary>
        /// Only two selections are described: the root navigator as all computers, and any
        /// ComputerGroup, always with the custom-group wording; any other selection type yields an
        /// empty string.
        /// </summary>
        private string GetComputerFilterString()
        {
            string computerFilterDescription = string.Empty;

            // Find out which Computer filter is set and assign a computerFilterDescription string indicating the filter criteria
            IChevronWidgetSelectable computerFilter = UIContainer.computerWidgetViewDelegate.CurrentSelection;
            Type computerFilterType = computerFilter.GetType();

            if (typeof(RootNavigator).IsAssignableFrom(computerFilterType))
            {
                computerFilterDescription = Resources.AllComputers;
            }
            else if (typeof(ComputerGroup).IsAssignableFrom(computerFilterType))
            {
                computerFilterDescription = string.Format(Resources.CustomComputerGroupName, ((AElementSlice)(computerFilter as ComputerGroup)).Name);
            }

            return computerFilterDescription;
        }

        /// <summary>
        /// Describes the license widget's current selection: root, a license group or a single
        /// license, otherwise an empty string.
        /// </summary>
        private string GetLicenseFilterString()
        {
            string licenseFilterDescription = string.Empty;

            // Find out which License filter is set and assign a licenseFilterDescription string indicating the filter criteria
            IChevronWidgetSelectable licenseFilter = UIContainer.LicenseWidgetViewDelegate.CurrentSelection;
            Type licenseFilterType = licenseFilter.GetType();

            if (typeof(RootNavigator).IsAssignableFrom(licenseFilterType))
            {
                licenseFilterDescription = Resources.AllLicenses;
            }
            else if (typeof(LicenseGroup).IsAssignableFrom(licenseFilterType))
            {
                LicenseGroup licenseGroup = licenseFilter as LicenseGroup;
                // The test here is inverted from the product group case: only AUTOMATIC is
                // labelled Automatic, so any other enum value is labelled Custom, whereas a
                // product group with that value would be labelled Automatic.
                string type = licenseGroup.GroupType == GroupTypeEnum.AUTOMATIC ? Resources.Automatic : Resources.Custom;
                licenseFilterDescription += string.Format(Resources.LicenseGroupName, type, ((AElementSlice)licenseGroup).Name);
            }
            else if (typeof(LicenseSlice).IsAssignableFrom(licenseFilterType))
            {
                // A single license is described by name alone, with no custom or automatic label.
                licenseFilterDescription = string.Format(Resources.LicenseName, ((AElementSlice)(licenseFilter as LicenseSlice)).Name);
            }

            return licenseFilterDescription;
        }
    }
}
