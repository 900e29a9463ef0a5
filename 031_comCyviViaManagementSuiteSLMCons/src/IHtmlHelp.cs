/*
 * Declares a COM help interface, derived from IUnknown only, that shows a numbered topic, the
 * default help or the contents, and sets the help file.
 */
using System;
using System.Runtime.InteropServices;

namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
    /**
    * Help API
    */
    [Guid("761C7032-D979-43b3-A832-BCBA7987597F")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]	
    public interface IHtmlHelp {
	    void ShowHelp(HelpIDs topicID);
	    void ShowHelp();
	    void ShowTableOfContents();
        void SetCoreHelp(string helpFile);
    }
}
