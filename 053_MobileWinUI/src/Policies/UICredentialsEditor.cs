/*
 * Lets a property grid edit Wi-Fi credentials through a modal CredentialsInfoForm; Cancel keeps
 * the value it was given.
 */
using System.ComponentModel;
using System.Drawing.Design;
using Mobile.Public.Configurations.Wifi;

namespace Mobile.WinUI.Policies
{
    public class UICredentialsEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
            CredentialsInfoForm form = new CredentialsInfoForm();
            if (value != null)
                form.Creds = (Credentials)value;
            return form.ShowDialog() == System.Windows.Forms.DialogResult.OK ? form.Creds : value;
        }
    }
}
