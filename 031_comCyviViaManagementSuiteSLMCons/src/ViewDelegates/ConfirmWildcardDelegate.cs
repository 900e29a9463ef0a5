/*
 * Lets the user confirm which selected products become wildcard entries. The products are turned
 * into display records through the controller and shown in a modal dialog, and only records still
 * marked IsWildcard after an accepted dialog are returned.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Interop;
using com.CyviVia.ManagementSuite.SLM.Console.View.DataBinding;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;

namespace com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates
{
    public class ConfirmWildcardDelegate
    {
        private SlmController _controller;
        private SLM_form _UIContainer;
        public ConfirmWildcardDelegate(SlmController controller, SLM_form UIContainer)
        {
            _controller = controller;
            _UIContainer = UIContainer;
        }
        public WildcardProductDisplayRecord[] GetWildcardsToBuild(ProductSlice[] selectedProducts)
        {
            var requiredWildcards = new List<WildcardProductDisplayRecord>();
            var availableWildcards = WildcardProductDisplayRecord.MakeWildcardsFromProducts(selectedProducts, _controller);

            var confirmWildcardsDlg = new ValidateMultiWildcardMove();
            confirmWildcardsDlg.lstProductView.Items.Clear();
            confirmWildcardsDlg.lstProductView.ItemsSource = availableWildcards;
            // The owner is given as the container's native window handle through
            // WindowInteropHelper, so the modal dialog stays above that window while it is open.
            var windowHelper = new WindowInteropHelper(confirmWildcardsDlg);
            windowHelper.Owner = _UIContainer.Handle;
            confirmWildcardsDlg.ShowDialog();
            // DialogResult is a nullable bool, so a cancelled or closed dialog gives false or null
            // and an empty array comes back.
            if (confirmWildcardsDlg.DialogResult == true)
            {
                foreach (var nextProduct in availableWildcards)
                {
                    if(nextProduct.IsWildcard)
                    {
                        requiredWildcards.Add(nextProduct);
                    }
                }
            }
            return requiredWildcards.ToArray();

        }
    }
}
