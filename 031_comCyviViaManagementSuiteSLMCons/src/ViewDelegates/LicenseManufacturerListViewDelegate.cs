/*
 * Keeps the controller it is constructed with in a private field; it has no other state or
 * behaviour.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;
using com.CyviVia.ManagementSuite.SLM.Console.Model;
using com.CyviVia.ManagementSuite.SLM.Console.View.DelegateInterfaces;
using com.CyviVia.ManagementSuite.SLM.Console.View.Properties;
using com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates;
using CyviVia.ConsoleIntegration;
using Slices;


namespace com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates
{
    public class LicenseManufacturerListViewDelegate
    {
        /// <summary>
        /// Set once in the constructor; a null controller is stored as is.
        /// </summary>
        private IController _oc;
        public LicenseManufacturerListViewDelegate(IController inController)
        {
            this._oc = inController;
        }
    }
}
