/*
 * Linux variant of the certificate settings, identical to its base except that it is stored under
 * "LinuxCba".
 */
namespace ClientConfig
{
    #region LinuxCbaDataObject
    /// <summary>
    /// Summary description for LinuxCbaDataObject.
    /// </summary>
    public class LinuxCbaDataObject : NixCBADataObject
    {
        public LinuxCbaDataObject()
        {
            tagName = "LinuxCba";
        }
    }
    #endregion
}
