/*
 * HP-UX variant of the certificate settings, stored under the "HPUXCba" element.
 */
namespace ClientConfig
{
    #region HPUXCbaDataObject
    /// <summary>
    /// Summary description for HPUXCbaDataObject.
    /// </summary>
    public class HPUXCbaDataObject : NixCBADataObject
    {
        public HPUXCbaDataObject()
        {
            tagName = "HPUXCba";
        }
    }
    #endregion
}
