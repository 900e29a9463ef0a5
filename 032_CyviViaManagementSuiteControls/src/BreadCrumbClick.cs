using System;
namespace CyviVia.ManagementSuite.Controls
{
    /// <summary>
    /// Breadcrumb Clicked event Delegate
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    public delegate void BreadcrumbClicked(object sender, EventArgs args);
}
