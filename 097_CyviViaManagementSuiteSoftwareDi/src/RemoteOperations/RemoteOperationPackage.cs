/*
 * Builds the tree of remote operations that deploys a package and its dependencies to a client.
 * GetInstance puts the detection, download, prerequisite and install steps from GetPackageObjects
 * under a multiple-task protection node, together with notification, deferral and delivery method
 * steps. It wraps that in an execute-only node with optional bandwidth detection, and adds an undo
 * branch when the package names an uninstall package. SafeChildAdder turns each list of steps into
 * a chain in which every step is the child of the one before it.
 */
using System;
using System.Collections;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.Business.ImportExport;
using CyviVia.Policy.Shared.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations
{
	/// <summary>
	/// Holds the install operation and the prerequisite operation that GetPackageInstance builds
	/// for one package.
	/// </summary>
	public class  PackageInstanceInfo
	{
		public RemoteOperation deployPackage { get; set; }
		public RemoteOperation preReq { get; set; }
	}

	/// <summary>
	/// RemoteOperationPackage : Encapsulates an actual software distribution 
	/// package. using shortname as a base object
	/// </summary>
	public abstract class RemoteOperationPackageBase : RemoteOperationBase
	{
		private Package package=null;
		private string core="";
		private string connectionString="";

		public static RemoteOperation GetInstance( Package pkg, 
			string coreServer, string connectionString, CyviVia.ManagementSuite.SoftwareDistribution.Business.SoftwareDistributionTask task, bool alwaysRun)
		{
			RemoteOperation packageRoot =RemoteOperationMultipleTaskProtection.GetInstance(task.Id, coreServer, pkg.ApmGuid, task.LastRestartAllTimeT, alwaysRun);
			DeliveryMethod delMethod = null;
			if(null!=task)
			{
				delMethod = task.DeliveryMethod;
			}
			
			if( (null!=delMethod) && (!delMethod.HideAllFeedback) )
			{
				packageRoot.AddChild(RemoteOperationStartActiveNotification.GetInstance());

				//if they can delay, let the user delay here
				bool CancelOnly = ((!delMethod.AllowUserDelay) && delMethod.AllowCancel);

				// CancelOnly is true when the user may cancel but not delay, and it then adds a
				// deferral step even without the pre-download popup, e.g. AllowUserDelay false
				// with AllowCancel true.
				if( (delMethod.AllowUserDelay && delMethod.AllowPreDownloadPopup) || CancelOnly )
				{
					packageRoot.AddChild(RemoteOperationUserDeferral.GetInstance(task.Name, pkg.Name, pkg.Description, delMethod.AllowPreDownloadPopup, CancelOnly));
				}
			}

			packageRoot.AddChild( GetPackageObjects(pkg, coreServer, connectionString, task) );

			// The delivery method's closing steps follow the package objects as further children
			// of the protection node.
			packageRoot.AddChildren(RemoteOperationDeliveryMethod.GetFinalObjects(task, task.DeliveryMethod, coreServer));
		
			// The outer node is an execute-only operation for the package; its children are the
			// optional bandwidth check followed by the whole protected tree.
			RemoteOperation result = RemoteOperationExecuteOnly.GetInstance(pkg.Id);

			AddBandwidthDetectionIfNeeded(ref result, task.DeliveryMethod.BandwidthOption, pkg.PrimaryFile, pkg.Id);
			result.AddChild(packageRoot);

			// A nonzero uninstall package id replaces the result with a null-object root. That
			// root holds the original tree and an undo-only branch, which runs the uninstall
			// package's own objects below a no-targets node and a protection node created with
			// alwaysRun false.
			if( 0 != pkg.UninstallPackageID )
			{
				RemoteOperation tempResult = result;
				Package upkg = new Package(connectionString, pkg.UninstallPackageID);

				RemoteOperation uPackageRoot = RemoteOperationMultipleTaskProtection.GetInstance(task.Id, coreServer, pkg.ApmGuid, task.LastRestartAllTimeT, false);
				RemoteOperation undoROExecute = RemoteOperationUndoOnly.GetInstance(upkg.Id);
				RemoteOperation noTargets = RemoteOperationNoTargets.GetInstance();
				undoROExecute.AddChild(noTargets);

				noTargets.AddChild(uPackageRoot);
				uPackageRoot.AddChild( GetPackageObjects(upkg, coreServer, connectionString, task) );
			
				result = RemoteOperationNullObject.GetInstance();
				result.AddChild(tempResult);
				result.AddChild(undoROExecute);
			}

			return result;
		}

		private static void AddBandwidthDetectionIfNeeded(
			ref RemoteOperation	packageRoot,
			BANDWIDTH			neededBandwidth,
			string				packagePath,
			int					packageId )
		{
			// Only HIGH and MED add a check; any other bandwidth option leaves the node unchanged.
			if( BANDWIDTH.HIGH == neededBandwidth || BANDWIDTH.MED == neededBandwidth )
			{
				packageRoot.AddChild(
					RemoteOperationBandwidthDetection.GetInstance(
						neededBandwidth, 
						packagePath,
						packageId ) );
			}
		}
		
		/// <summary>
		/// Returns one root node. Without dependencies it is a single chain. With dependencies it
		/// is a null-object root whose children are separate chains, ordered so that every download
		/// comes before any install.
		/// </summary>
		protected static RemoteOperation GetPackageObjects(Package pkg, string coreServer, string connectionString, SoftwareDistributionTask task)
		{
			RemoteOperation detection = null;
			RemoteOperation action = null;				

			//No dependencies, no need to be complicated
			if(!pkg.HasDependencies())
			{
				RemoteOperation _userDelay = null;
				PackageInstanceInfo pInstance = GetPackageInstance(pkg, coreServer, connectionString, task);
				ArrayList final = new ArrayList();

				// MSI packages get a null-object detection step instead of a package detection, so
				// the chain still has a root.
				if(pkg.Type != TYPES.MSI)
					detection	= RemoteOperationPackageDetection.GetInstance(pkg, coreServer);
				else detection=RemoteOperationNullObject.GetInstance();

				if(TYPES.VIRTUAL == pkg.Type)
					action = RemoteOperationVirtualAppFileDownload.GetInstance(pkg, coreServer); 
				else action = RemoteOperationFileDownload.GetInstance(pkg, coreServer); 

				
				if(task!=null) 
				{
					if(task.DeliveryMethod.AllowUserDelay && task.DeliveryMethod.AllowPreDeployPopup)
					{					// only download picture is shown so the install pages wont be hard to look at...
						if(pkg.Name == task.package.Name)//shown once per deliveryinstructions, so only for the primary package
						{
							 _userDelay = RemoteOperationUserDeferral.GetInstance(task.Name, task.Package.Name, task.Package.Description, false,false); 
						}
					}
				}
				//final adding
				final.AddRange(new RemoteOperation[]	{
														   action,
														   pInstance.preReq,
														   _userDelay,
														   pInstance.deployPackage
													   });

				// Chains detection, download, prerequisite, the optional deferral and install in
				// that order; null entries are skipped and the chain just gets shorter.
				SafeChildAdder(detection, final);
				return detection;
			}

			//the big fun ones...
			RemoteOperation wholeEnchilada = RemoteOperationNullObject.GetInstance();
			//add in remote operations detection and download for all dependent packages
			foreach(int pkgId in pkg.GetDependenciesInInstallOrder())
			{
				// Each dependency Package is built from its id and the connection string.
				// Dependencies always get a package detection step, even MSI ones, unlike the
				// primary package.
				Package tmpPkg = new Package(connectionString, pkgId);
				detection = RemoteOperationPackageDetection.GetInstance(tmpPkg, coreServer);

				if(TYPES.VIRTUAL == tmpPkg.Type)
					action = RemoteOperationVirtualAppFileDownload.GetInstance(tmpPkg, coreServer); 
				else action = RemoteOperationFileDownload.GetInstance(tmpPkg, coreServer); 

				// Each SafeChildAdder call adds a new detection and download chain as a separate
				// child of the root.
				SafeChildAdder(wholeEnchilada, new ArrayList() {detection, action});
			}

			
			//get actual package, that is odd(detection, download)

			if(pkg.Type != TYPES.MSI)
				detection	= RemoteOperationPackageDetection.GetInstance(pkg, coreServer);
			else detection=RemoteOperationNullObject.GetInstance();

			if(TYPES.VIRTUAL == pkg.Type)
				action = RemoteOperationVirtualAppFileDownload.GetInstance(pkg, coreServer); 
			else action = RemoteOperationFileDownload.GetInstance(pkg, coreServer); 

			SafeChildAdder(wholeEnchilada, new ArrayList() {detection, action});

			// When deferral is allowed with the pre-deploy popup, the primary package gets a
			// detection and deferral chain, placed after all downloads and before any install.
			if(task!=null) 
			{
				if(task.DeliveryMethod.AllowUserDelay && task.DeliveryMethod.AllowPreDeployPopup)
				{
					if(pkg.Name == task.package.Name)
					{
						action = RemoteOperationUserDeferral.GetInstance(task.Name, task.Package.Name, task.Package.Description, false, false); 
					
						if(pkg.Type != TYPES.MSI)
							detection	= RemoteOperationPackageDetection.GetInstance(pkg, coreServer);
						else detection=RemoteOperationNullObject.GetInstance();

						SafeChildAdder(wholeEnchilada, new ArrayList(){detection, action});
					}
				}
			}

			// A second pass over the same install order adds each dependency's detection,
			// prerequisite and install chain, so dependencies install before the primary package.
			foreach(int pkgid in pkg.GetDependenciesInInstallOrder())
			{
				Package tmpPkg = new Package(connectionString, pkgid);
				detection = RemoteOperationPackageDetection.GetInstance(tmpPkg, coreServer);
				PackageInstanceInfo pkgInstance = GetPackageInstance(tmpPkg, coreServer, connectionString, task);
				SafeChildAdder(wholeEnchilada, new ArrayList()
				{
					detection, 
					pkgInstance.preReq,
					pkgInstance.deployPackage
				});
			}

			{
				PackageInstanceInfo packageInstance = GetPackageInstance(pkg, coreServer, connectionString, task);

				if(pkg.Type != TYPES.MSI)
					detection	= RemoteOperationPackageDetection.GetInstance(pkg, coreServer);
				else detection=RemoteOperationNullObject.GetInstance();
				
				SafeChildAdder(wholeEnchilada,
					new ArrayList() 
					{
						detection,
						packageInstance.preReq,
						packageInstance.deployPackage
					});

				// A reboot step for the primary package closes the root; the no-dependency path
				// above adds none.
				wholeEnchilada.AddChild(RemoteOperationReboot.GetInstance(pkg.Name, coreServer, pkg.Id));
				
				return wholeEnchilada;
			}

		}	
		/// <summary>
		/// Maps the package type to its install operation and always pairs it with a prerequisite
		/// operation; an unknown type returns null rather than an empty holder.
		/// </summary>
		protected static PackageInstanceInfo GetPackageInstance( 
			Package pkg,
			string  coreServer,
			string	connectionString,
			CyviVia.ManagementSuite.SoftwareDistribution.Business.SoftwareDistributionTask task)
		{
			PackageInstanceInfo result = new PackageInstanceInfo();
			switch(pkg.Type)
			{
				case TYPES.BAT:
					result.deployPackage = RemoteOperationBatPackage.GetInstance(pkg, coreServer, connectionString);
					break;

				case TYPES.SDCLIENT:
					result.deployPackage = RemoteOperationSWDPackage.GetInstance(pkg, coreServer, connectionString);
					break;

				case TYPES.EXE:
					result.deployPackage = RemoteOperationExePackage.GetInstance(pkg, coreServer, connectionString);
					break;

				case TYPES.MSI:
					result.deployPackage = RemoteOperationMsiPackage.GetInstance(pkg, coreServer, connectionString);
					break;

				case TYPES.VIRTUAL:
					result.deployPackage = RemoteOperationVirtualPackage.GetInstance(pkg, coreServer, connectionString);
					break;

				case TYPES.WSH:
					result.deployPackage = RemoteOperationWSHPackage.GetInstance(pkg, coreServer, connectionString);
					break;

				case TYPES.POWERSHELL:
					result.deployPackage = RemoteOperationPowerShellPackage.GetInstance(pkg, coreServer, connectionString);
					break;

				default:
					return null;
			}
			result.preReq = RemoteOperationPreRequisite.GetInstance(pkg, coreServer);
			return result;
		}

		protected RemoteOperationPackageBase(
			Package     pkg, 
			string		coreServer,
			string		connectionString)
		{
			this.package = pkg;
			this.core = coreServer;
			this.connectionString = connectionString;
		}

		protected Package Pkg
		{
			get			{ return package; }
		}

		protected string Core
		{
			get		{ return core; }
		}

		protected string ConnectionString
		{
			get		{ return connectionString; }
		}

		public override string Identifier
		{
			// Combines the core server and package id, e.g. core1 and 42 give
			// SWD.Package.core1.42.
			get	{ return "SWD.Package." + Core + "." + Pkg.Id; }
		}

		public override string Marshal()
		{
			return PackageMarshaler.GetInstance().Marshal(this.Pkg, this.ConnectionString);
		}

		public override bool Optional
		{
			get
			{
				return false;
			}
		}


		/// <summary>
		/// Links the non-null entries into a chain, each becoming the child of the previous
		/// non-null entry starting at parent, so {a, null, b} gives parent, then a, then b under a.
		/// </summary>
		private static void SafeChildAdder(RemoteOperation parent, ArrayList childList)
		{
			RemoteOperation tempParent = parent;
			foreach(RemoteOperation child in childList)
			{
				if(null != child)
				{
					tempParent.AddChild(child);
					tempParent = child;
				}
			}
		}

	}
}
