/*
 * Finds the libraries a Linux RPM package provides and requires. Results are keyed by an MD5 of
 * the package's first 96 bytes, so a package seen before is answered from stored rows instead of
 * being parsed again. On a miss, the RPM header is read, its RPMDependency results are written to
 * the database, and the lists are then replaced by plain name lists. Either way, provided names
 * are finally taken out of the required list. Errors are logged, never thrown, and leave the lists
 * as far as they got.
 */
using System;
using System.Collections;
using System.Data;
using System.Security.Cryptography;
using CyviVia.ManagementSuite.Diagnostics;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	public class ParseRPM
	{
		/// <summary>
		/// These values are stored in the LibraryType column, and stored rows are split on them
		/// when read back.
		/// </summary>
		public enum LIBRARYTYPES
		{
			PROVIDES = (int)1,
			REQUIRES = (int)2
		}
		private string srcPath;
		CyviVia.SWD.Package.Data.RPMPackageMethods dataMethods;

        private ArrayList dependencyLibrariesRequires = new ArrayList();

        public ArrayList RequiredLibraries
        {
            get{ return dependencyLibrariesRequires; }
        }

        private ArrayList dependencyLibrariesProvides = new ArrayList();

        public ArrayList ProvidedLibraries
        {
            get{ return dependencyLibrariesProvides; }
        }

        public ParseRPM(string connectionString)
		{
            dataMethods = new SWD.Package.Data.RPMPackageMethods(connectionString);
            dependencyLibrariesRequires = new ArrayList();
            dependencyLibrariesProvides = new ArrayList();
		}

        private string QuickHash(string inPath)
        {
            string retVal = string.Empty;

            // Only the first 96 bytes are hashed, so packages that share those bytes share one
            // stored result.
            int arrayLength = 96;
            byte[] packageBuffer = new byte[(int)arrayLength];

            System.Net.WebClient webClient = new System.Net.WebClient();
            using (System.IO.Stream streamData = webClient.OpenRead(inPath))
            {
                int bytesRead = 0;
                int byteCount = 0;
                int retryCnt = 0;
                // Read may return fewer bytes than asked for, so the loop keeps filling the
                // buffer. The counter limits the attempts: a source shorter than 96 bytes keeps
                // returning 0, the counter passes 3, and the method throws.
                while (bytesRead < arrayLength)
                {
                    byteCount = streamData.Read(packageBuffer, bytesRead, (arrayLength - bytesRead));
                    bytesRead += byteCount;
                    if (byteCount == 0)
                        retryCnt++;

                    if (retryCnt > 3)
                        throw new Exception("Failed to download");
                }

                MD5CryptoServiceProvider md5Code = new MD5CryptoServiceProvider();
                byte[] md5Hash = md5Code.ComputeHash(packageBuffer);
                // The Base64 MD5 text is the lookup key for stored dependency rows.
                retVal = Convert.ToBase64String(md5Hash);

                streamData.Close();
            }
            return retVal;
        }

		/// <summary>
		/// Reads the provided and required libraries of the package, using the stored
		/// results when the package has been parsed before
		/// </summary>
		public void DiscoverRPMDependencies(string inPath)
		{
			try
			{
				srcPath = inPath;

                string quickHash = QuickHash(inPath);

                //check if we already have parsed info
                DataTable parsedDependencies = dataMethods.GetRPMDependencies(quickHash);

                if ((null != parsedDependencies) 
                && (null != parsedDependencies.Rows)
                && (parsedDependencies.Rows.Count > 0))
                {
                    foreach(DataRow row in parsedDependencies.Rows)
                    {
                        // Type 1 goes to the provided list; any other stored type is treated as
                        // required.
                        if (Convert.ToInt32(row["LibraryType"]) == (int)LIBRARYTYPES.PROVIDES)
                        {
                            dependencyLibrariesProvides.Add(row["LibraryName"]);
                        }
                        else
                        {
                            dependencyLibrariesRequires.Add(row["LibraryName"]);
                        }
                    }
                }
                else
                {
                    RPMFile rpmFile;
                    try
                    {
                        rpmFile = new RPMFile(srcPath);
                        rpmFile.ReadRPMHeader();
                        // The lists briefly hold RPMDependency objects because
                        // AddParseInformationToDatabase casts each entry to RPMDependency. The
                        // database write must happen before the name lists replace them.
                        dependencyLibrariesProvides = rpmFile.Provides;
                        dependencyLibrariesRequires = rpmFile.Requires;

                        AddParseInformationToDatabase(inPath, quickHash);

                        //now overwrite them so we don't have to do a bunch of conversion
                        dependencyLibrariesRequires = rpmFile.RequiresNames;
                        dependencyLibrariesProvides = rpmFile.ProvidesNames;

                    }
                    catch
                    {
                        // On a parse failure nothing is stored, and the lists keep whatever they
                        // held at that point.
                        RollingLog.Log("Error parsing the Linux package for dependencies");
                    }
                }

                //remove provided libraries from required to avoid confusion
				RemoveProvidedLibraries();
			}
			catch (Exception ex)
			{
				RollingLog.Log("Error in DiscoverRPMDependencies: {0}", ex.ToString());
			}

		}

		private void RemoveProvidedLibraries()
		{
            // ArrayList.Remove drops only the first matching entry for each provided name.
            foreach (string providesLibrary in dependencyLibrariesProvides)
            {
                if (dependencyLibrariesRequires.Contains(providesLibrary))
                    dependencyLibrariesRequires.Remove(providesLibrary);
            }
		}

        public void AddParseInformationToDatabase(string rpmName, string hashCode)
        {
            try
            {
                // The new info row's id links every dependency row written below to this package
                // and hash.
                int rpmInfoIdn = dataMethods.AddRPMInfo(rpmName, hashCode);

				string[] cols = new string[] {"PACKAGE_RPM_INFO_IDN","LibraryName","LibraryType"};
                object[] cellValues;
				foreach(RPMDependency depLibrary in dependencyLibrariesProvides)
				{
					cellValues = new object[] {rpmInfoIdn, depLibrary.Library, (int)LIBRARYTYPES.PROVIDES};
                    dataMethods.AddRPMDependency(cols, cellValues);
				}

                foreach (RPMDependency depLibrary in dependencyLibrariesRequires)
				{
                    cellValues = new object[] { rpmInfoIdn, depLibrary.Library, (int)LIBRARYTYPES.REQUIRES };
                    dataMethods.AddRPMDependency(cols, cellValues);
				}
            }
            catch (Exception ex)
            {
                // A failure part way through leaves the rows already added in place; it is logged,
                // not thrown.
                RollingLog.Log("Error adding parsed rpm ({0}) to the database: {1}", rpmName, ex.ToString());
            }
        }
    }
}
