/*
 * Defines the fixed set of four super product groups, one per group type, each with a display name
 * and a number from 3 to 6.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using com.CyviVia.ManagementSuite.SLM.Console.Model;

namespace com.CyviVia.ManagementSuite.SLM.Console.View.DataBinding
{
    public class DataBinder
    {
        /// <summary>
        /// Display names differ from enum names, so a fragment search on enum text finds "new" but
        /// not "discovered".
        /// </summary>
        private SuperProductGroup[] _spGroupArray = new SuperProductGroup[] {
            new SuperProductGroup("Monitored", 3, SuperProductGroupEnum.Monitored),
            new SuperProductGroup("Unmonitored", 4, SuperProductGroupEnum.Unmonitored),
            new SuperProductGroup("Discovered", 5, SuperProductGroupEnum.NewDiscovery),
            new SuperProductGroup("Ignored", 6, SuperProductGroupEnum.Ignored)
		};
    }
}
