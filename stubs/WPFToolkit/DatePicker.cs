// Stand-in for the WPF Toolkit's DatePicker: the framework's own DatePicker (WPF 4 took it in) under the toolkit's name.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/wpf/2008/toolkit", "Microsoft.Windows.Controls")]

namespace Microsoft.Windows.Controls
{
    public class DatePicker : System.Windows.Controls.DatePicker
    {
    }
}
