/*
 * Turns module inventory samples into XML messages and posts them, one file-inventory message per
 * sample plus a service-inventory message when a module name starts with ATHENA. LogModuleInfo
 * walks the samples and hands each to SaveInformation. SaveInformation builds each message in
 * three steps: a header that opens the envelope down to the data element, one resource row per
 * module, and a footer that closes what the header opened. Posting and status logging go through
 * Exporting, and every message for a batch carries the DeviceId of its first sample.
 */
using System;
using System.Security;
using System.Text;

namespace PelmeVio.BBModuleInfoDataTypes
{
    public static class ExportToLMM
    {
        /// <summary>
        /// Does nothing for a null or empty array. Each sample is posted first and only then logged
        /// as a success, so a sample whose post throws gets no success entry. The first exception
        /// is logged and rethrown, so any samples after it are not processed.
        /// </summary>
        public static void LogModuleInfo(ModuleInformationSample[] logData)
        {
            string deviceName = string.Empty;
            StringBuilder reportBuilder = new StringBuilder();
            if (logData != null && logData.Length > 0)
            {
                // Read once from the first sample and used for every sample in the batch,
                // including in the XML rows.
                string uuid = logData[0].DeviceId;

                try
                {
                    foreach (ModuleInformationSample entry in logData)
                    {
                        deviceName = "BlackBerry Pin:" + entry.DevicePin;
                        SaveInformation(entry, uuid);
                        Exporting.LogStatus(uuid,
                            "Information",
                            "100",
                            "Success BB-FileInfo",
                            entry.DevicePin, deviceName, "FILEINFO");

                    }
                }
                catch (Exception e)
                {
                    // deviceName still holds the PIN of the sample that was being processed when
                    // the exception was thrown; the bare throw keeps the original stack trace.
                    Exporting.LogException(e, uuid, "Warning", "101", "Log Data Missing BB-FileInfo",
                        logData[0].DevicePin, deviceName, "FILEINFO");
                    throw;
                }

            }
        }

        /// <summary>
        /// Fills both builders in a single pass over the modules. The file message is always
        /// posted, while the service message is posted only if at least one module matched.
        /// </summary>
        private static void SaveInformation(ModuleInformationSample sample, string uuid)
        {
            bool isAthena = false;
            string content1 = string.Empty;
            string deviceName = string.Empty;
            deviceName = "BlackBerry Pin:" + sample.DevicePin;
            //Build file inventory XML
            StringBuilder sbFiles = BuildFileHeader(uuid, deviceName);
            //Build Service inventory XML, incase Athena file is present
            StringBuilder sbService = BuildServiceHeader(uuid, deviceName);

            if (true)
            {
                // A null SampleData throws NullReferenceException here, which ends the whole batch
                // through LogModuleInfo's catch.
                foreach (ModuleInformation entry in sample.SampleData)
                {
                    string[] parts = entry.Version.Split(new char[] { '.' });

                    sbFiles.Append("<resource partialUpdate=\"false\" >");
                    // SecurityElement.Escape replaces &, <, >, quotes and apostrophes so that
                    // values cannot break the attribute quoting of this hand-built XML.
                    sbFiles.Append("<row DeviceId=\"" + SecurityElement.Escape(uuid) + "\" ");
                    // The "s" format gives the sortable yyyy-MM-ddTHH:mm:ss form with no time zone
                    // suffix.
                    sbFiles.Append("Sample=\"" + sample.SampleTime.ToString("s") + "\" ");
                    sbFiles.Append("FileName=\"" + SecurityElement.Escape(entry.Name) + "\" ");
                    sbFiles.Append("Locn=\"" + string.Empty + "\" ");
                    sbFiles.Append("Size =\"" + System.Convert.ToString(entry.Size) + "\" ");
                    sbFiles.Append("Attr=\"" + string.Empty + "\" ");
                    // A value that Convert.ToDateTime cannot convert throws here and aborts the
                    // batch.
                    sbFiles.Append("Date=\"" + System.Convert.ToDateTime(entry.Installed).ToString("s") + "\" ");
                    sbFiles.Append("Company=\"" + SecurityElement.Escape(entry.Vendor) + "\" ");
                    sbFiles.Append("Version=\"" + SecurityElement.Escape(entry.Version) + "\" ");                    
                    sbFiles.Append("MajorVersion=\"" + SecurityElement.Escape(parts[0].ToString()) + "\" ");
                    sbFiles.Append("MinorVersion=\"" + (parts.Length > 1 ? SecurityElement.Escape(parts[1].ToString()) : string.Empty) + "\" ");
				
					if (parts.Length > 2)
					{
						sbFiles.Append("BuildNumber=\"" + SecurityElement.Escape(parts[2].ToString()) + "\" ");
					}
					else
					{
						sbFiles.Append("BuildNumber=\"" + string.Empty + "\" ");
					}					
                    if (parts.Length > 3)
					{
						sbFiles.Append("Revision=\"" + SecurityElement.Escape(parts[3].ToString()) + "\" ");
					}
					else
					{
						sbFiles.Append("Revision=\"" + string.Empty + "\" ");						
					}
                    sbFiles.Append("/>");
                    sbFiles.Append("</resource>");

					
					// Apps Inventory Services XML
                    if (entry.Name.Length >= 6 && entry.Name.Substring(0, 6).ToUpper() == "ATHENA" )
                    {
                        isAthena = true;
                        sbService.Append("<resource partialUpdate=\"false\" >");
                        sbService.Append("<row DeviceId=\"" + SecurityElement.Escape(uuid) + "\" ");
                        sbService.Append("Sample=\"" + sample.SampleTime.ToString("s") + "\" ");
                        sbService.Append("Name=\"" + SecurityElement.Escape(System.Convert.ToString(entry.Name)) + "\" ");
                        // The module's Description is written to the Root attribute, and Path is
                        // always empty.
                        sbService.Append("Root=\"" + SecurityElement.Escape(System.Convert.ToString(entry.Description)) + "\" ");
                        sbService.Append("Path=\"" + "" + "\" ");
                        sbService.Append("Version=\"" + SecurityElement.Escape(System.Convert.ToString(entry.Version)) + "\" ");
                        sbService.Append("/>");
                        sbService.Append("</resource>");
                    }
                  
                }

                // Files Inventory Services
                sbFiles = BuildFileFooter(sbFiles);				
                Exporting.HttpPostEvent(sbFiles.ToString(), uuid, sample.DevicePin, deviceName, "FILEINFO");
				
				if(isAthena)
				{
					//  Services Inventory
					sbService = BuildServiceFooter(sbService);	
					Exporting.HttpPostEvent(sbService.ToString(), uuid, sample.DevicePin, deviceName, "SERVICEINFO");
				}


            }
        }

        /// <summary>
        /// Opens the message envelope and leaves the builder inside the data element, ready for
        /// resource rows. The dateCreated and dateSent values are read from the clock separately,
        /// in UTC. This header differs from BuildFileHeader only in the subject text and the
        /// dataClass guid.
        /// </summary>
        static StringBuilder BuildServiceHeader(string uuid, string deviceName)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" ?>");
            sb.Append("<message>");
            sb.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
            sb.Append("<subject>Mobile Agent</subject>");
            sb.Append("<from>");
            sb.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
            sb.Append("<key name=\"mobile.deviceid\" value=\"" + SecurityElement.Escape(uuid) + "\" />");
            sb.Append("</resource>");
            sb.Append("</from>");
            sb.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
            sb.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
            sb.Append("<body>");
            sb.Append("<inventory>");
            sb.Append("<dataClass guid=\"0485fb15-5f96-4746-a4e4-9a61cd99ea8e\" >");
            sb.Append("<data>");
            return sb;
        }

        /// <summary>
        /// Closes, in reverse order, the five elements that the header left open, and returns the
        /// same builder.
        /// </summary>
        static StringBuilder BuildServiceFooter(StringBuilder sb)
        {
            sb.Append("</data>");
            sb.Append("</dataClass>");
            sb.Append("</inventory>");
            sb.Append("</body>");
            sb.Append("</message>");
            return sb;
        }

        /// <summary>
        /// Same envelope as BuildServiceHeader but with its own subject and dataClass guid; it
        /// pairs with BuildFileFooter.
        /// </summary>
        static StringBuilder BuildFileHeader(string uuid, string deviceName)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" ?>");
            sb.Append("<message>");
            sb.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
            sb.Append("<subject>Mobile Device File Information</subject>");
            sb.Append("<from>");
            sb.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
            sb.Append("<key name=\"mobile.deviceid\" value=\"" + SecurityElement.Escape(uuid) + "\" />");
            sb.Append("</resource>");
            sb.Append("</from>");
            sb.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
            sb.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
            sb.Append("<body>");
            sb.Append("<inventory>");
            sb.Append("<dataClass guid=\"74977fe1-2889-4a7d-b0d6-f3d80ada9ccd\" >");
            sb.Append("<data>");
            return sb;
        }

        /// <summary>
        /// Closes the five elements that BuildFileHeader left open, and returns the same builder.
        /// </summary>
        static StringBuilder BuildFileFooter(StringBuilder sb)
        {
            sb.Append("</data>");
            sb.Append("</dataClass>");
            sb.Append("</inventory>");
            sb.Append("</body>");
            sb.Append("</message>");
            return sb;
        }

    }
}
