/*
 * Keeps the list of custom data form IDs sent to the client and stores it as numbered attributes
 * on a CustomFormSent element. OnOk writes the list in order. OnLoad rebuilds it from every
 * attribute of every matching element and skips repeated values. BuildMsi adds nothing to the
 * installer.
 */
using System;
using System.Collections;
using System.Xml;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.SimpleMsi;


namespace ClientConfig
{
    public class CustomFormSentDataObject : ClientConfigDataObject
    {
        /// <summary>
        /// Starts empty, so OnOk on a new object writes no CustomDataFormSent attributes; OnLoad
        /// replaces this list rather than adding to it.
        /// </summary>
        private ArrayList _customDataFormSentList = new ArrayList();

        // The guids of the custom data forms sent to the client
        public ArrayList CustomDataFormSentList
        {
            set { _customDataFormSentList = value; }
            get { return _customDataFormSentList; }
        }

        public CustomFormSentDataObject()
        {
            tagName = "CustomFormSent";
        }
        /////////////////////////////////////////////////////////////////////////////
        // Save out the settings in the UI to the XmlDoc.
        // returns true if XmlDocument has been defined.
        // returns false if XmlDocument is NULL.
        //
        // Test this if you are lost, to see the ap save format
        /////////////////////////////////////////////////////////////////////////////
        public override bool OnOk(XmlDocument settings)
        {
            bool iRetVal = false;
            //using XML document                       
            if (!InitXmlDoc(settings)) return false;

            try
            {
                int ix = 0;
                // The foreach casts each entry to string, so a non-string item throws and OnOk
                // returns false. Example: entries A and B become CustomDataFormSent0=A and
                // CustomDataFormSent1=B; a duplicate entry is written as a separate attribute.
                foreach (string oCustomDataFormID in CustomDataFormSentList)
                {
                    string tempString = string.Format("CustomDataFormSent{0}", ix);
                    AppendAttribute(tempString, oCustomDataFormID);
                    ix += 1;
                }
                FinalizeXmlDoc();
                iRetVal = true;
            }
            catch (Exception exc)
            {
                iRetVal = false;
            }
            return iRetVal;
        }
     
        /////////////////////////////////////////////////////////////////////////////
        // Load the settings in the XmlDoc into "this".
        // The Properties page will call this method to repopulate the user interface.
        /////////////////////////////////////////////////////////////////////////////
        public override bool OnLoad(XmlDocument settings)
        {
            bool iRetVal = false;

            try
            {
                // A fresh list is made before reading, so IDs from an earlier load do not survive,
                // even when the document has no matching element.
                _customDataFormSentList = new ArrayList();
                XmlNodeList nodeList = settings.GetElementsByTagName(tagName);

                foreach (XmlNode node in nodeList)
                {
                    XmlAttributeCollection attributes = node.Attributes;
                    // The attribute name is not checked: every attribute on the element is taken
                    // as a form ID, so any other attribute placed on this element also enters the
                    // list.
                    foreach (XmlNode oCustomDataFormID in attributes)
                    {
                        if (oCustomDataFormID != null)
                        {
                            // Contains compares strings by value, so an ID repeated across
                            // attributes or elements is kept once, at the position where it was
                            // first seen.
                            if (!_customDataFormSentList.Contains(oCustomDataFormID.Value))
                            {
                                _customDataFormSentList.Add(oCustomDataFormID.Value);
                            }
                        }
                    }
                }
                iRetVal = true;
            }
            catch (Exception exc)
            {
                iRetVal = false;
            }
            
            return iRetVal;
        }
        /////////////////////////////////////////////////////////////////////////////
        /// Method that should be overwritten by each derivation 
        /// to add Msi Elements
        /////////////////////////////////////////////////////////////////////////////
        public override bool BuildMsi()
        {
            bool iRetValue = false;

            try
            {
                // Only reads Pm.msiApi and adds no entries; the method returns true whether msiApi
                // is null or not.
                SimpleMsi oMsiApi = Pm.msiApi;

                iRetValue = true;
            }
            catch (Exception)
            {
                iRetValue = false;
            }

            return iRetValue;
        }

    }
}
