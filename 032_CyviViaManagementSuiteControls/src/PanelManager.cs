using System;
using System.Collections.Generic;

namespace CyviVia.ManagementSuite.Controls
{
    /// <summary>
    /// Interface to User Control events
    /// </summary>
    public interface PanelManager
    {
        /// <summary>
        /// OK was clicked for the PanelBox
        /// </summary>
        /// <param name="dictionary"></param>
        /// <returns></returns>
        Boolean OnOk(Dictionary<string, PanelObject> dictionary);
        
        /// <summary>
        /// Apply was click for the PanelBox
        /// </summary>
        /// <param name="dictionary"></param>
        /// <returns></returns>
        Boolean OnApply(Dictionary<string, PanelObject> dictionary);
        
        /// <summary>
        /// Panel became active
        /// </summary>
        /// <param name="dictionary"></param>
        /// <returns></returns>
        Boolean OnLoad(Dictionary<string, PanelObject> dictionary);

        /// <summary>
        /// CANCEL was clicked for the PanelBox
        /// </summary>
        /// <param name="dictionary"></param>
        /// <returns></returns>
        Boolean OnCancel(Dictionary<string, PanelObject> dictionary);

        /// <summary>
        /// Window window for the PanelBox was closed - regardless of how it was closed.
        /// </summary>
        /// <param name="dictionary"></param>
        void OnClosed(Dictionary<string, PanelObject> dictionary);
    }
}
