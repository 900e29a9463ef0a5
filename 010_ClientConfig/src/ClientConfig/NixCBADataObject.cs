/*
 * Holds the certificate-based-authentication settings for UNIX-style agents: an install path, the
 * core server name agents contact, and a set of certificate names, each flagged as selected or
 * not. The constructor fills CoreName from the core's fully qualified name, falling back to the
 * first IPv4 address of this machine. OnOk writes Path and CoreName as attributes and writes the
 * selected certificates as CERT0, CERT1 and so on under a "Certificates" child. OnLoad clears the
 * set and rebuilds it from that child, marking every name found as selected.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Net;
using System.Net.Sockets;

namespace ClientConfig
{
    #region NixCBADataObject
    /// <summary>
    /// Summary description for NixCBADataObject.
    /// </summary>
    public class NixCBADataObject : ClientConfigDataObject
    {
        /// <summary>
        /// Maps each certificate name to a boxed bool; only names mapped to true are written out.
        /// </summary>
        private Hashtable _certHash = new Hashtable();
        /// <summary>
        /// Static, so once a lookup succeeds the address is shared by every instance and by the
        /// Solaris configuration writer.
        /// </summary>
        private static string _coreIP = string.Empty;
        private string _path;
        private string _coreName = string.Empty;
        #region Properties 
        public string Path
        {
            get { return _path; }
            set { _path = value; }
        }

        public Hashtable certs
        {
            get { return _certHash; }
        }

        public string CoreName
        {
            get { return _coreName; }
            set { _coreName = value; }
        }

        public static string CoreIPAddress
        {
            get
            {
                if (string.IsNullOrEmpty(_coreIP))
                {
                    // A failed lookup leaves the value empty, so the next read tries again and
                    // callers can receive an empty string.
                    try
                    {
                        // An empty host name makes Dns.GetHostAddresses return the addresses of
                        // the local machine. The first InterNetwork (IPv4) entry wins, and IPv6
                        // entries are skipped.
                        IPAddress[] addrList = System.Net.Dns.GetHostAddresses("");
                        foreach (IPAddress address in addrList)
                        {
                            if (address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                _coreIP = address.ToString();
                                break;
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                return _coreIP;
            }
        }
        #endregion
        public NixCBADataObject()
        {
            tagName = "NixCba";
            SetDefaultValues();
        }

        #region Standard Functions
        public override void SetDefaultValues()
        {
            _path = string.Empty;
            try
            {
                // Prefers the fully qualified name. An empty result or an exception from the
                // lookup falls back to the IPv4 address, which may itself be empty.
                CoreName = EClientConfig.GetCoreFQDN();
                if (string.IsNullOrEmpty(CoreName))
                {
                    CoreName = CoreIPAddress;
                }
            }
            catch (System.Exception)
            {
                CoreName = CoreIPAddress;
            }
        }

        /// <summary>
        /// Writes the settings to XmlDocument
        /// </summary>
        /// <param name="settings">XmlDocument to write to</param>
        /// <returns>True if settings were saved otherwise, false</returns>
        public override bool OnOk(XmlDocument settings)
        {
            bool bSuccess = false;
            if (!InitXmlDoc(settings))
            {
                return false;
            }

            try
            {
                /************************************************
                Now add your attributes here, you have to worry 
                about over-ridding the same attribute names so 
                choose your attribute names carefully.
                ************************************************/
                AppendAttribute("Path", Path);
                AppendAttribute("CoreName", CoreName);
                // OnLoad reads certificate names back from this child element, taking every
                // attribute on it whatever its name.
                CreateChild("Certificates");
                int i = 0;
                // Hashtable enumeration order is not fixed, so the CERT number of a given
                // certificate can change between saves.
                foreach (string key in _certHash.Keys)
                {
                    if ((bool)_certHash[key])
                    {
                        // The counter advances only for selected entries, so the numbers stay
                        // contiguous. For example, {a: true, b: false, c: true} writes only two
                        // attributes, CERT0 and CERT1.
                        string certStr = string.Format("CERT{0}", i);
                        AppendAttribute(certStr, key);
                        i++;
                    }
                }
                AppendChild();
                FinalizeXmlDoc();
                bSuccess = true;
            }
            catch (System.Exception)
            {
                bSuccess = false;
            }
            return bSuccess;
        }

        /// <summary>
        /// Loads settings from an XmlDocument
        /// </summary>
        /// <param name="settings">XmlDocument to load from</param>
        /// <returns>True if settings were loaded otherwise, false</returns>
        public override bool OnLoad(XmlDocument settings)
        {
            bool bSuccess = false;
            try
            {
                // Clearing first means certificates from an earlier load do not survive unless
                // they are present in this document.
                ClearCertificateList();
                XmlNodeList list = settings.GetElementsByTagName(tagName);
                foreach (XmlNode node in list)
                {
                    XmlAttributeCollection attribList = node.Attributes;
                    XmlNode attribNode = attribList.GetNamedItem("Path");
                    if (attribNode != null)
                    {
                        Path = attribNode.Value;
                    }
                    attribNode = attribList.GetNamedItem("CoreName");
                    if (attribNode != null)
                    {
                        CoreName = attribNode.Value;
                    }
                    for (int i = 0; i < node.ChildNodes.Count; i++)
                    {
                        if (node.ChildNodes[i].Name.Equals("Certificates"))
                        {
                            attribNode = node.ChildNodes[i];
                            attribList = attribNode.Attributes;
                            foreach (XmlNode child in attribList)
                            {
                                attribNode = child;
                                if (attribNode != null)
                                {
                                    AddCertificate(attribNode.Value, true);
                                }
                            }
                        }
                    }
                }
                bSuccess = true;
            }
            catch (System.Exception)
            {
                bSuccess = false;
            }
            return bSuccess;
        }

        #endregion

        #region Cert Control
        public void ClearCertificateList()
        {
            _certHash.Clear();
        }

        /// <summary>
        /// Adds the name or overwrites its flag, so a duplicate name keeps one entry with the
        /// latest flag. Returns false instead of throwing when the Hashtable rejects the key, for
        /// example a null name.
        /// </summary>
        public bool AddCertificate(string certName, bool addCert)
        {
            bool bSuccess = false;
            try
            {
                if (_certHash.Contains(certName))
                {
                    _certHash[certName] = addCert;
                }
                else
                {
                    _certHash.Add(certName, addCert);
                }
                bSuccess = true;
            }
            catch (System.Exception)
            {
            }
            return bSuccess;
        }
        #endregion
    }
    #endregion
}
