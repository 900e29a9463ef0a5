/*
 * Solaris variant of the certificate settings, stored under "SolarisCba", where the writer finds
 * CoreName.
 */
namespace ClientConfig
{
	#region SolarisCbaDataObject
	/// <summary>
	/// Summary description for SolarisCbaDataObject.
	/// </summary>
    public class SolarisCbaDataObject : NixCBADataObject
	{
        public SolarisCbaDataObject()
		{
			tagName = "SolarisCba";
		}

	}
	#endregion
}
