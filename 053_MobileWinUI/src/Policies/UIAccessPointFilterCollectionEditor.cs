/*
 * Edits an access point filter collection in a modal AccessPointFiltersForm. The collection's
 * filters are copied into the dialog, and on OK a new collection is built from the dialog's
 * result.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Linq;
using Mobile.Public.Configurations;
using Mobile.WinUI.Framework;

namespace Mobile.WinUI.Policies
{
    public class UIAccessPointFilterCollectionEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            AccessPointFiltersForm dialog = new AccessPointFiltersForm();
            // A null value, or a value of another type, opens the dialog with no filters.
            if (value != null && value is AccessPointFilterCollection)
            {
                AccessPointFilterCollection filterColle = (AccessPointFilterCollection)value;
                dialog.Filters = new AccessPointFilter[filterColle.Filters.Count()];
                for (int i = 0; i < filterColle.Filters.Count(); i++)
                {
                    // Each filter is copied field by field, so the dialog gets new objects rather
                    // than the ones in the collection passed in.
                    AccessPointFilter tempFilter = new AccessPointFilter();
                    tempFilter.SSID = filterColle.Filters[i].SSID;
                    tempFilter.Security = filterColle.Filters[i].Security;
                    dialog.Filters[i] = tempFilter;
                }
            }
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                AccessPointFilterCollection filterCollection = null;
                // When no rows come back, Filters is null, so the property becomes null instead of
                // an empty collection.
                if (dialog.Filters != null && dialog.Filters.Count()>0)
                {
                    filterCollection = new AccessPointFilterCollection();
                    filterCollection.Filters = dialog.Filters;
                }
                dialog.Dispose();
                return filterCollection;
            }
            // Cancel returns the value passed in, unchanged.
            dialog.Dispose();
            return value;
        }
    }
}
