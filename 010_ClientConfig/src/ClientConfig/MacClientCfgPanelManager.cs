/*
 * The agent configuration of a Macintosh: the same load, save and rename as the Windows one, over
 * the Macintosh pages' data objects (agent, certificates, LTA, patch, remote control, TCP port), and
 * saved with OS type Macintosh.
 */
namespace ClientConfig
{
	public class MacClientCfgPanelManager : ClientCfgPanelManager
	{
		public MacCbaDataObject macCbaDataObject = new MacCbaDataObject();
		public MacLtaDataObject macLtaDataObject = new MacLtaDataObject();
		public MacAppleBaseAgentDataObject macAppleBaseAgentDataObject = new MacAppleBaseAgentDataObject();
		public MacPatchDataObject macPatchDataObject = new MacPatchDataObject();
		public MacRemoteControlDataObject macRemoteControlDataObject = new MacRemoteControlDataObject();
		public MacTcpPortDataObject macTcpPortDataObject = new MacTcpPortDataObject();

		public MacClientCfgPanelManager()
		{
			_osType = OSType.Macintosh;
			_dataObjects = new ClientConfigDataObject[]
			{
				macCbaDataObject,
				macLtaDataObject,
				macAppleBaseAgentDataObject,
				macPatchDataObject,
				macRemoteControlDataObject,
				macTcpPortDataObject
			};
			foreach (ClientConfigDataObject dataObject in _dataObjects)
			{
				dataObject.Pm = this;
				dataObject.osType = _osType;
			}
		}
	}
}
