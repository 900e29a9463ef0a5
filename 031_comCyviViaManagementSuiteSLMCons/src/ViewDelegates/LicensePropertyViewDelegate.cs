/*
 * Keeps the console controller given at construction in _oc. PopulatePropertyView takes a tab and
 * a license add record, and its body is empty, so a call leaves both unchanged.
 */
using System;
using com.CyviVia.ManagementSuite.SLM.Console.View.DataBinding;
using com.CyviVia.ManagementSuite.SLM.Console.Model;
using CyviVia.ConsoleIntegration;

namespace com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates
{
    public class LicensePropertyViewDelegate
    {
        private global::CyviVia.ConsoleIntegration.IController _oc;
        public LicensePropertyViewDelegate ( global::CyviVia.ConsoleIntegration.IController inController )
        {
            _oc = inController;
        }

        public void PopulatePropertyView ( SLM_Base inTabster, LicenseAddRecord inLicenseAddRecord )
        {
        }

    }
}
