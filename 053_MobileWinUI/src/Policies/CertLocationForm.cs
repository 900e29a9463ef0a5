/*
 * Picks where a user certificate comes from (the directory or a file on the device) for
 * UserCertLocationEditor.
 */
using Mobile.Public.Configurations;

namespace Mobile.WinUI.Policies
{
    public class CertLocationForm : PropertyDialog
    {
        public CertLocationForm()
            : base("Title_CertLocation")
        {
            CertLocationData = new CertificateLocationData();
            Grid.SelectedObject = CertLocationData;
        }

        public CertificateLocationData CertLocationData { get; private set; }
    }
}
