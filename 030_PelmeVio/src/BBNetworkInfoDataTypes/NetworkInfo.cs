/*
 * Network state of one device: byte counters plus GSM, CDMA and WLAN radio fields, filled in by
 * XML deserialization.
 */
using System;
using System.Xml.Serialization;

namespace PelmeVio.BBNetworkInfoDataTypes
{
    [SoapType("NetworkInfo", "urn:OSI-SCCM")]
    [Serializable]
    public class NetworkInfo
    {

        /// <summary>
        /// These are long counters, so values past the int range still deserialize.
        /// </summary>
        public long IncomingBytes;


        public long OutgoingBytes;


        /// <summary>
        /// An int or bool field whose element is missing from the XML keeps its default of 0 or
        /// false, so a missing value cannot be told apart from a real zero; string fields stay
        /// null.
        /// </summary>
        public bool GSM_Active;
 
        public bool GSM_Enabled;
 
        public bool GSM_Supported;
  
        public string GSM_IMEI;
   
        public string GSM_IMEISV;
   
        public string GSM_IMSI;
 
        public int GSM_HomeMCC;

        public int GSM_HomeMNC;
  
        public int GSM_Signal;

        public string GSM_Address;

  
        public string GSM_Carrier;

     
        public string GSM_Service;

 
        public bool GSM_Roaming;

     
        public string GSM_State;

 
        public int GSM_MCC;

  
        public int GSM_MNC;
   
        public int GSM_LAC;
   
        public int GSM_RAC;

    
        public int GSM_CID;

  
        public int GSM_BSIC;

   
        public int GSM_ARFCN;


        /// <summary>
        /// The CDMA fields follow the same default rules as the GSM fields.
        /// </summary>
        public bool CDMA_Active;

     
        public bool CDMA_Enabled;

     
        public bool CDMA_Supported;

        public string CDMA_ESN;

        public string CDMA_IMSI;

   
        public int CDMA_HomeSID;

      
        public int CDMA_Signal;

     
        public string CDMA_Address;

      
        public string CDMA_Carrier;

     
        public string CDMA_Service;

    
        public bool CDMA_Roaming;

  
        public int CDMA_SID;

    
        public int CDMA_NID;

   
        public int CDMA_BID;


        /// <summary>
        /// The WLAN fields follow the same default rules, with int fields at 0 when absent.
        /// </summary>
        public bool WLAN_Active;
 
        public bool WLAN_Enabled;

        public bool WLAN_Supported;

 
        public int WLAN_Signal;
   
        public string WLAN_Address;
  
        public string WLAN_Profile;
 
        public string WLAN_Band;

      
        public int WLAN_Rate;

 
        public string WLAN_SSID;
 
        public string WLAN_BSSID;
    }
}
