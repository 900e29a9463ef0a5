/*
 * Opens the certificate location dialog as a modal property editor and returns its choice; a
 * cancelled dialog leaves the current value unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using Mobile.Public;
using Mobile.Public.Configurations;
using Mobile.WinUI.Framework;  

namespace Mobile.WinUI.Policies
{
    public class UserCertLocationEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // The current value is not handed to the dialog.
            using (CertLocationForm dialog = new CertLocationForm())
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    return dialog.CertLocationData;
                }
            }
            return value;
        }

    }
}
