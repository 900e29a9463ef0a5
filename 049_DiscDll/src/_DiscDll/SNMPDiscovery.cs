/*
 * Runs SNMP queries for one discovered machine on a dedicated thread and writes the answers into
 * that machine's record. Instances can be chained through pLast: each worker first waits for the
 * previous instance's startRunEvent. That event is set only after the previous instance has
 * finished and raised snmpOver, so chained queries run one at a time in link order. Inside the
 * worker, SNMPQueryEnginesFactory builds an SNMPv2 and an SNMPv3 query from the scan settings.
 * They run in that order, each receiving the item flags left by the one before, and every
 * non-empty value they return overwrites the machine's fields.
 */
using System;
using System.Threading;
using System.Collections;
using System.Runtime.CompilerServices;
using INIReaderAPI;

namespace _DiscDll
{
    /// <summary>
    /// Before using this class, we have to construct it by call constructor of SNMPDiscovery.
    /// SNMPDiscovery need its subclasses of the actual snmp query engines. 
    /// So we have to put its all available snmp query engines in the constructor.
    /// This is why we need an exetern factory class:SNMPQueryEnginesFactory.
    /// </summary>
    public class SNMPDiscovery
    {
        private Thread workThread;
        private SNMPDiscoveryEventHandler snmpOverHandler;
        private SCANSettings scanSettings;
        /// <summary>
        /// Signals the next instance in a chain. It is reset when this worker starts querying and
        /// set as the last step of DoSNMP, even when the query failed.
        /// </summary>
        private AutoResetEvent startRunEvent = new AutoResetEvent(false);

        /// <summary>
        /// Assign this, together with machinfo, before StartSNMPDoing; a null pLast means the
        /// worker starts querying at once.
        /// </summary>
        public SNMPDiscovery pLast;//NOTICE:use it like a singly link list
        public IPUtil._MachineInfo machinfo;
        public bool SNMPOperationSucceed = false;
        public event SNMPDiscoveryEventHandler snmpOver
        {
            // The synchronized accessors lock the instance while subscribers are added or removed.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add{
                this.snmpOverHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove{
                this.snmpOverHandler -= value;
            }
        }

        public SNMPDiscovery(INIReaderAPI.SCANSettings scansettings)
        {
            this.workThread = new Thread(new ThreadStart(DoSNMP));
            this.workThread.Name = String.Format("{0} thread", this.GetType().ToString());
            this.scanSettings = scansettings;
        }

        public void StartSNMPDoing() 
        {
            // The thread is created in the constructor, so each instance can be started only once;
            // a second call throws ThreadStateException.
            this.workThread.Start();                
        }

        private void DoSNMP() 
        {
            try
            {
                // Blocks until the previous worker has raised its event and set its startRunEvent.
                if (pLast != null)
                {
                    //NOTICE:There is no need to add log here, this case are really frequently to met.
                    pLast.startRunEvent.WaitOne();
                    pLast = null;
                }

                this.startRunEvent.Reset();
                this.SNMPOperationSucceed = this.GetInformationBySNMP();            
            }
            catch
            { }

            // These calls run outside the try, so subscribers are always notified and the next
            // link is always released, even after an exception.
            this.FireEvent();
            this.startRunEvent.Set();
        }

        private void FireEvent()
        {
            // Copying the delegate first stops a concurrent remove from leaving null between the
            // check and the call.
            SNMPDiscoveryEventHandler snmpOverTmp = this.snmpOverHandler;
            if (null != snmpOverTmp)
            {
                snmpOverTmp(this, EventArgs.Empty, this);
            }
        }

        private bool GetInformationBySNMP()
        {
            bool result = false;
            try
            {
                SNMPQueryEnginesFactory factory = new SNMPQueryEnginesFactory(this.scanSettings, this.machinfo.strIPAddress);
                ArrayList snmpQueries = factory.getSNMPQueryEngines();

                // The flags start false and are replaced by each query's snmpItemsGetted, so a
                // later engine sees what earlier ones already obtained.
                SNMPItemsGetted itemnsGetted = new SNMPItemsGetted();
                itemnsGetted.bDeviceTypeGetted = false;
                itemnsGetted.bHostNameGetted = false;
                itemnsGetted.bMACAddressGetted = false;
                itemnsGetted.bOSDescriptionGetted = false;
                itemnsGetted.bSubnetMaskGetted = false;

                for (int i = 0; i < snmpQueries.Count; i++)
                {
                    SNMPQuery snmpQuery = (SNMPQuery)snmpQueries[i];
                    snmpQuery.run(itemnsGetted);
                    this.MergeSnmpQueryInfo(snmpQuery);
                    // The result is true if any engine reports success. An exception part-way
                    // through returns false but keeps the values merged so far.
                    if (snmpQuery.SNMPOperationSucceed) result = true;
                    itemnsGetted = snmpQuery.snmpItemsGetted;
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }

        private void MergeSnmpQueryInfo(SNMPQuery snmpQuery) 
        {
            // Slashes in the OS text become #, and the change is also written back into the query
            // object.
            snmpQuery.OSDescription = (snmpQuery.OSDescription ?? "").Replace("/", "#");
            // Each field is copied only when non-empty, so a later query that returns nothing
            // leaves the earlier value in place.
            if ("" != snmpQuery.OSDescription)
            {
                machinfo.strOSDescr = snmpQuery.OSDescription;
            }

            if ("" != snmpQuery.MACAddress)
            {
                this.machinfo.strMACAddress = snmpQuery.MACAddress;
            }

            if ("" != snmpQuery.SubnetMask)
            {
                this.machinfo.strSubnetMask = snmpQuery.SubnetMask;
            }

            if ("" != snmpQuery.HostName)
            {
                this.machinfo.strDeviceName = snmpQuery.HostName;
            }

            this.MergeDeviceType(snmpQuery.DeviceType);
        }

        private void MergeDeviceType(String strDeviceTypeID)
        {
            int nDeviceTypeId = -1;

            // Only these two codes are mapped, and any other code leaves the device type
            // untouched. The numeric id is set only when the group id is positive.
            if (strDeviceTypeID == "000000")//000000 Computer PC
            {
                nDeviceTypeId = IPUtil._MachineInfo.groupIdn_Comp;
                this.machinfo.strDeviceType = IPUtil._MachineInfo.strCOMP;
            }
            else if (strDeviceTypeID == "000002")//000002 Network Infrastructure/General Router#Network Hub
            {
                nDeviceTypeId = IPUtil._MachineInfo.groupIdn_NetworkInfrastructure;
                this.machinfo.strDeviceType = IPUtil._MachineInfo.strNETGEAR;        
            }

            if (nDeviceTypeId > 0)
            {
                this.machinfo.nDeviceTypeId = nDeviceTypeId;
            }
        }    
    }

    /// <summary>
    /// This class has been used in the SNMPDiscovery class.
    /// See The SNMPDiscovery class for the detail.
    /// </summary>
    public class SNMPQueryEnginesFactory
    {
        private SCANSettings scanSettings;
        private String strIPAddress;

        public SNMPQueryEnginesFactory(SCANSettings settings, String IPAddress) 
        {
            this.scanSettings = settings;
            this.strIPAddress = IPAddress;
        }

        public ArrayList getSNMPQueryEngines()
        {
            SNMPV2Query snmpv2Query = new SNMPV2Query(this.getSNMPV2Params());
            SNMPV3Query snmpv3Query = new SNMPV3Query(this.getSNMPV3Params());
            // The v2 engine is listed first, so its results are merged first and can be
            // overwritten by the v3 results.
            return new ArrayList(2) { snmpv2Query, snmpv3Query };
        }

        private SNMPV2ParamStructure getSNMPV2Params() 
        {
            SNMPV2ParamStructure structure = new SNMPV2ParamStructure();
            structure.community = this.scanSettings.snmpv2param.community;
            structure.ipAddress = this.strIPAddress;
            structure.oid = this.scanSettings.snmpv2param.oid;
            structure.port = this.scanSettings.snmpv2param.port;
            structure.retries = this.scanSettings.snmpv2param.retries;
            structure.timeOut = this.scanSettings.snmpv2param.timeOut;

            return structure;
        }

        private SNMPV3ParamStructure getSNMPV3Params()
        {
            SNMPV3ParamStructure structure = new SNMPV3ParamStructure();
            structure.authPassword = this.scanSettings.snmpv3param.authPassword;
            structure.authType = this.scanSettings.snmpv3param.authType;
            structure.ipAddress = this.strIPAddress;
            structure.oid = this.scanSettings.snmpv3param.oid;
            structure.port = this.scanSettings.snmpv3param.port;
            structure.privPassword = this.scanSettings.snmpv3param.privPassword;
            structure.privType = this.scanSettings.snmpv3param.privType;
            structure.retries = this.scanSettings.snmpv3param.retries;
            structure.timeOut = this.scanSettings.snmpv3param.timeOut;
            structure.userName = this.scanSettings.snmpv3param.userName;

            return structure;
        }
    }
}
