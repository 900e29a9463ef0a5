/*
 * Numbers the help topics that windows pass to HelpApi.Show, grouped by area in steps of ten. The
 * fixed Guid gives the enum a stable identity for COM.
 */
using System;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using SLM.Console.Component;

namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
    /**
    * Enum for Help IDs
    */
    [Guid("0258C007-C044-4433-80A8-91BA33D6CCF7")]
    public enum HelpIDs
    {
        ProductProperties = 150,
        ManufacturerMerge = 151,
        LicenseProperties = 160,
        LicenseGroup = 161,
        ProductGroupProperties = 170,
        AddFilesForm = 190,
        ComputerGroup = 261,
        Software_Licensing = 270,
        /// <summary>
        /// 9999 sits well above every real topic number.
        /// </summary>
        HelpDoesNotExist = 9999 //Used for help topic buttons that do not have a help topic
    };
}
