/*
 * The busy indicator that SLM_Base shows while compliance is calculated: an indeterminate progress bar.
 */
using System.Windows.Controls;

namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
    public class CircularProgressBar : ProgressBar
    {
        public CircularProgressBar()
        {
            IsIndeterminate = true;
        }
    }
}
