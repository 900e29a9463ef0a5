/*
 * Data records describing package dependencies reported by a client. DependencyInformation holds
 * the primary package id, the scan file contents and an untyped list of PackageDependencyOptions,
 * each of which may carry PackageMulticastInformation. An XmlSerializer cannot tell what an
 * ArrayList holds, so ContainedTypes lists those two types to be passed as additional types when
 * serializing and deserializing.
 */
using System;
using System.Collections;

namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler
{
    /// <summary>
    /// A class to hold package dependency options.
    /// </summary>
    public class PackageDependencyOptions
    {
        public string   packageName;
		public bool		IsDetectable;
        public string   primaryFile;
        public int      packageIdn;
        public PackageMulticastInformation mcInfo;
    }

    /// <summary>
    /// A class that holds dependency inforamtion that was sent by a client.
    /// 
    /// This class also contains a static property for returning the list of classes
    /// that can be included during serialization.
    /// </summary>
    public class DependencyInformation
    {
        public bool     bHasDependencies;

		public string			dependencyScanFileContents;
		
		public int				primaryPackageIdn;

        public ArrayList arPackageDependencyOptions;

        /// <summary>
        /// Gets a list of all the types used in this class, or in classes that
        /// this class contains.
        /// </summary>
        public static Type[]    ContainedTypes
        {
            get
            {
                // A new array is built on every call, so a caller that changes it affects no one
                // else.
                Type[] args = new Type[2];
                args[0] = typeof(PackageDependencyOptions);
                args[1] = typeof(PackageMulticastInformation);
                return args;
            }

        }

    }
}
