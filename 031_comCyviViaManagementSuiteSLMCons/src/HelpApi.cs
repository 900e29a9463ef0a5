/*
 * Static entry that shows a help topic by id through one shared HtmlHelp instance.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
    public class HelpApi
    {
        private static readonly IHtmlHelp _help = new HtmlHelp();

        public static void Show(HelpIDs id)
        {
            _help.ShowHelp(id);
        }
    }
}
