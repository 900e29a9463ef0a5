/*
 * Turns license slices and per-computer usage records into chart series on the parent form.
 * BindLicenseStatistics counts three categories of licenses with the Calculate methods and draws
 * the counts as one bar series. The Calculate methods read their thresholds from appSettings and
 * fall back to defaults. BindProductStatistics groups usage records by product ID, finds each
 * product's share of zero-duration records, sorts the products by that share and plots the top
 * five on two column charts. Each Load method clears the target chart's series before adding new
 * ones, so calling a Bind method again replaces the previous bars.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Collections.ObjectModel;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Visifire.Charts;

using com.CyviVia.ManagementSuite.SLM.Console.Model;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;
using com.CyviVia.ManagementSuite.SLM.Console.View.ValidationRules;
using com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates;
namespace com.CyviVia.ManagementSuite.SLM.Console.View.DataBinding
{
    public class StatisticsBinder
    {
        /// <summary>
        /// Form whose chartLicense, chartProduct and chartComputer controls receive the series; set
        /// once by the constructor.
        /// </summary>
        private SLM_Base _parentForm;
        /// <summary>
        /// appSettings keys read through GetConfigurationSetting; their values are whole
        /// percentages, so "10" means 10%.
        /// </summary>
        private const string WARNING_THRESHOLD = "Statistics.WarningThresholdPercent";
        private const string OPPORTUNITY_THRESHOLD = "Statistics.OpportunityThresholdPercent";

        public StatisticsBinder(SLM_Base baseForm)
        {
            _parentForm = baseForm;
        }

        /// <summary>
        /// Each Calculate method walks the whole array on its own, so one license can land in more
        /// than one category: 0 used of 10 defined counts as an opportunity and, if it is also
        /// flagged non-compliant, as non-compliant.
        /// </summary>
        public void BindLicenseStatistics(LicenseSlice[] slices)
        {
	        int nonComplientCount =	CalculateNonComplientLicenses(slices);
		    int warningCount = CalculateWarningLicenses(slices);
		    int opportunityCount = CalculateOpportunityCount(slices);

		    LoadLicenseDataPoints(nonComplientCount, warningCount, opportunityCount);
        }

	    private void LoadLicenseDataPoints(int nonComplientCount, 
								    int warningCount, 
								    int opportunityCount)
	    {
		    _parentForm.chartLicense.Series.Clear();

		    DataSeries dataSeries = new DataSeries {
			    RenderAs = RenderAs.Bar,
			    AxisXType = AxisTypes.Primary
            };

		    // A new axis is added on every call; when all three counts are below 5 its interval is
		    // set to 1, e.g. counts 0, 2 and 3 give maxValue 3. Otherwise Interval is left unset.
		    Axis axis = new Axis();
		    int maxValue = 0;
		    maxValue = (nonComplientCount > maxValue) ? nonComplientCount : maxValue;
		    maxValue = (warningCount > maxValue) ? warningCount : maxValue;
		    maxValue = (opportunityCount > maxValue) ? opportunityCount : maxValue;
		    if (maxValue < 5)
		    {
			    axis.Interval = 1;
		    }
		
		    _parentForm.chartLicense.AxesY.Add(axis);

		    // The insertion order here fixes the order of the three bars.
		    dataSeries.DataPoints.Add(CreateDataPoint(Properties.Resources.Opportunity, opportunityCount));
		    dataSeries.DataPoints.Add(CreateDataPoint(Properties.Resources.Warning, warningCount));
		    dataSeries.DataPoints.Add(CreateDataPoint(Properties.Resources.NonComplient, nonComplientCount));

		    _parentForm.chartLicense.Series.Add(dataSeries);
	    }

	    public int CalculateNonComplientLicenses(LicenseSlice[] slices)
	    {
		    int nonComplientCount = 0;
		    foreach (LicenseSlice license in slices)
		    {
			    if (license.HasNonCompliantProduct)
			    {
				    nonComplientCount++;
			    }
		    }
		    return nonComplientCount;
	    }

	    public int CalculateWarningLicenses(LicenseSlice[] slices)
	    {
		    // A missing or non-integer setting gives the default of 10.
		    int thresholdPercentage = GetConfigurationSetting(WARNING_THRESHOLD, 10);//10 => 10%
		    int warningCount = 0;
		    foreach (LicenseSlice license in slices)
		    {
			    // Licenses with nothing defined are skipped, since a zero threshold would match
			    // them whatever they use.
			    if (license.NumberDefined != 0)
			    {
				    // With 20 defined and 10%, the threshold is 20 * 0.9 = 18, so 18, 19 or 20
				    // used counts as a warning; more than 20 used does not count, and neither does
				    // any license already flagged non-compliant.
				    float warningThreshold = (float)license.NumberDefined * (1 - (thresholdPercentage / 100.0F));
				    if (license.NumberUsed >= warningThreshold && 
					    license.NumberUsed <= license.NumberDefined &&
					    !license.HasNonCompliantProduct)
				    {
					    warningCount++;
				    }
			    }
		    }
		    return warningCount;
	    }

	    public int CalculateOpportunityCount(LicenseSlice[] slices)
	    {
		    int thresholdPercentage	= GetConfigurationSetting(OPPORTUNITY_THRESHOLD, 50);//50 => 50%
		    int opportunityCount = 0;
		    foreach(LicenseSlice license in slices)
		    {
			    if (license.NumberDefined != 0)
			    {
				    // With 20 defined and the default 50%, the threshold is 10, so 0 to 10 used
				    // counts as an opportunity; non-compliance is not checked here.
				    float warningThreshold = (float)license.NumberDefined * (thresholdPercentage / 100.0F);
				    if (license.NumberUsed <= warningThreshold)
				    {
					    opportunityCount++;
				    }
			    }
		    }
		    return opportunityCount;
	    }

	    /// <summary>
	    /// Product bars show the share of each product's usage records with zero Duration, not a
	    /// license count.
	    /// </summary>
	    public void BindProductStatistics(ObservableCollection<ComputerUsage> usageSlices)
	    {
		    IEnumerable<ProductUtilization> utilizations = GetUtilizations(usageSlices);

		    LoadProductDataPoints(utilizations);
	    }

	    private void LoadProductDataPoints(IEnumerable<ProductUtilization> utilizations)
	    {
		    _parentForm.chartProduct.Series.Clear();
		    _parentForm.chartComputer.Series.Clear();
            
		    // Both charts get a disabled X axis and a Y axis fixed at a maximum of 100 with steps
		    // of 10, because the values are percentages.
		    Axis productDummyAxis = new Axis {
			    Enabled = false
		    };
		    _parentForm.chartProduct.AxesX.Add(productDummyAxis);
		    Axis computerDummyAxis = new Axis {
			    Enabled = false
		    };    
		    _parentForm.chartComputer.AxesX.Add(computerDummyAxis);
		    
		    Axis axisProductY = new Axis {
			    Title = Properties.Resources.Percentage,
			    AxisMaximum = 100,
			    Interval = 10
		    };
		    _parentForm.chartProduct.AxesY.Add(axisProductY);
		    Axis axisComputerY = new Axis {
			    Title = Properties.Resources.Percentage,
			    AxisMaximum = 100,
			    Interval = 10
		    };
		    _parentForm.chartComputer.AxesY.Add(axisComputerY);

		    DataSeries percentageProductDataSeries = new DataSeries {
			    RenderAs = RenderAs.Column,
			    AxisXType = AxisTypes.Primary
            };
            DataSeries percentageComputerDataSeries = new DataSeries {
			    RenderAs = RenderAs.Column,
			    AxisXType = AxisTypes.Primary
            };

		    // utilizations arrive sorted by PercentageUnderutilized, highest first, so the first
		    // five are the most under-used. Inserting each one at index 0 reverses them, which
		    // puts the highest last in the series. Both charts receive the same points.
		    int count = 0;
		    foreach (ProductUtilization util in utilizations)
		    {
			    if (count == 5)
			    {
				    break;
			    }

			    // The fraction from ProductUtilization is scaled to a percent, so 0.25 becomes 25.
			    percentageProductDataSeries.DataPoints.Insert(0, CreateDataPoint(util.ProductName, util.PercentageUnderutilized * 100));
			    percentageComputerDataSeries.DataPoints.Insert(0, CreateDataPoint(util.ProductName, util.PercentageUnderutilized * 100));
			    count++;
		    }

		    _parentForm.chartProduct.Series.Add(percentageProductDataSeries);
		    _parentForm.chartComputer.Series.Add(percentageComputerDataSeries);
	    }

	    /// <summary>
	    /// Records with the same Product.ID merge into one entry. The label comes from the first
	    /// record seen for that ID, for example a name "Editor" and version "2.0" become "Editor
	    /// (2.0)".
	    /// </summary>
	    private IEnumerable<ProductUtilization> GetUtilizations(ObservableCollection<ComputerUsage> usageSlices)
	    {
		    Dictionary<int, ProductUtilization> utilByProductID = new Dictionary<int, ProductUtilization>();
		    foreach (ComputerUsage usage in usageSlices)
		    {
			    ProductUtilization util = null;
			    if (!utilByProductID.ContainsKey(usage.Product.ID))
			    {
				    util = new ProductUtilization(String.Format("{0} ({1})", usage.Product.Name.Trim(), usage.Product.Version.Trim()));
				    utilByProductID.Add(usage.Product.ID, util);
			    }
			    // The lookup runs after the optional insert, so new and existing entries take the
			    // same AddCount path.
			    util = utilByProductID[usage.Product.ID];

			    util.AddCount(usage);
		    }

		    // OrderByDescending is deferred, so the sort runs when LoadProductDataPoints
		    // enumerates the result; equal percentages keep dictionary order.
		    return utilByProductID.Values.OrderByDescending(util => util.PercentageUnderutilized);
	    }

        private static DataPoint CreateDataPoint(string label, float count)
        {
            return new DataPoint {AxisXLabel = label, YValue = count};
        }

        /// <summary>
        /// Any failure yields defaultValue: a missing key, an unreadable config, or text that
        /// int.Parse rejects, such as "10%" or "10.5".
        /// </summary>
        private int GetConfigurationSetting(string key, int defaultValue)
        {
            try
            {
                System.Configuration.AppSettingsReader settings = new System.Configuration.AppSettingsReader();
                return int.Parse(settings.GetValue(key, typeof(string)).ToString());
            }
            catch { }
            return defaultValue;
        }

        /// <summary>
        /// Running tally for one product. PercentageUnderutilized is a fraction from 0 to 1 and is
        /// recomputed on every AddCount.
        /// </summary>
        private class ProductUtilization
        {
            public float PercentageUnderutilized;
            public string ProductName;
            public int TotalCount;
            public int UnusedCount;

            public ProductUtilization(string name)
            {
                ProductName = name;
            }

            public void AddCount(ComputerUsage usage)
            {
                TotalCount++;

                // Only a zero Duration counts as unused: 4 records with one at zero give 1 / 4 =
                // 0.25.
                if(usage.Duration == 0)
                {
                    UnusedCount++;
                }

                PercentageUnderutilized = (float) UnusedCount / (float) TotalCount;
            }
        }
    }
}
