/*
 * Builds the three settings objects for a Unix-like target system: configuration settings, cba and
 * inventory, chosen by OS type.
 */
using System.Windows.Forms;


namespace ClientConfig
{
    public class NixClientConfigPanelManagerFactory 
    {
        static public ClientConfigDataObject[] GetDataObjects(OSType osType)
        {
            NixConfigurationSettingsDataObject config=null;
            NixCBADataObject cba=null;
            NixInventoryDataObject inventory=null;
            // Linux, HPUX and Solaris each get their own three classes. Any other OSType leaves
            // all three variables null, so the array still has three slots, all null.
            switch (osType)
            {
                case OSType.Linux:
                    {
                        config = new LinuxConfigurationSettingsDataObject();
                        cba = new LinuxCbaDataObject();
                        inventory = new LinuxInventoryDataObject();
                        break;
                    }
                case OSType.HPUX:
                    {
                        config = new HPUXConfigurationSettingsDataObject();
                        cba = new HPUXCbaDataObject();
                        inventory = new HPUXInventoryDataObject();
                        break;
                    }
                case OSType.Solaris:
                    {
                        config = new SolarisConfigurationSettingsDataObject();
                        cba = new SolarisCbaDataObject();
                        inventory = new SolarisInventoryDataObject();
                        break;
                    }
            }

            // Positions are fixed: index 0 holds the configuration object, 1 the cba object and 2
            // the inventory object.
            ClientConfigDataObject[] ccdos = new ClientConfigDataObject[] { config, cba, inventory };
            return ccdos;
        }
  }
}
