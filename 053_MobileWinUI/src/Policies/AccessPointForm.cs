/*
 * Asks for one access point of an access point filter: its SSID and security text.
 */
using System.ComponentModel;

namespace Mobile.WinUI.Policies
{
    public class AccessPointForm : PropertyDialog
    {
        private class AccessPoint
        {
            public string SSID { get; set; }
            public string Security { get; set; }
        }

        private readonly AccessPoint _accessPoint = new AccessPoint();

        public AccessPointForm()
            : base("Title_AccessPoint")
        {
            Grid.SelectedObject = _accessPoint;
        }

        public string SSID
        {
            get { return _accessPoint.SSID; }
            set { _accessPoint.SSID = value; }
        }

        public string Security
        {
            get { return _accessPoint.Security; }
            set { _accessPoint.Security = value; }
        }
    }
}
