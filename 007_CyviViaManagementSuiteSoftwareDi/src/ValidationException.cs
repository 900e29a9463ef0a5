/*
 * Defines the localized exception types that business code throws for failed validation, missing
 * records, unsupported client features, and failed file, task-log and credential operations.
 * Nearly every constructor looks up its text in L10n by a resource key, and some format an id,
 * path or name into that text, so the message is already localized when it is thrown.
 * ValidationException collects several error strings and throws itself only when ThrowIfNeeded
 * finds at least one; its Message lists them under the prefix. WarningException is the base for
 * errors the UI should show the user. A few classes build longer messages that list dependent
 * packages, tasks or queries.
 */
using System;
using System.Collections;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.SoftwareDistribution.Data;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{

	/// <summary>
	/// This exception holds a list of validation errors.  When ThrowIfNeeded is called,
	/// it will throw if 1 or more errors have occurred.
	/// </summary>
	public class ValidationException:ApplicationException
	{
		/// <summary>
		/// Holds the error strings in the order they were added. Duplicates are kept. The field is
		/// protected, so subclasses can read or add to it directly.
		/// </summary>
		protected ArrayList _errors = new ArrayList();

		//childern need to create a prefix message that describes the context of the
		//validation, eg: 
		//	"There are problems validating the delivery method"
		public ValidationException(string messagePrefix):base(messagePrefix)
		{
		}
		/// <summary>
		/// Store the validation errors.  If message is "" nothing is stored.
		/// </summary>
		/// <param name="message">Validation error.</param>
		public void CheckValidationForError(string message)
		{
			// Only the exact empty string is skipped. This lets a caller pass each check's result
			// unconditionally, because a check that returns "" on success adds nothing.
			if ("" == message) 
				return;
			_errors.Add(message);
		}
		/// <summary>
		/// Throw an exception if there are any errors.
		/// </summary>
		public void ThrowIfNeeded()
		{
			// Throws this same instance, so the catcher gets every collected error in one
			// exception. With zero errors the call returns normally and the object can simply be
			// dropped. For example, if two checks returned text, Count is 2 and the throw happens.
			if (0 != _errors.Count) throw this; 
		}
		/// <summary>
		/// Rebuilt on every read, so errors added after construction still appear. The base message
		/// (the prefix given to the constructor) comes first, then each error after a "\n". For
		/// example, prefix "P" with errors "a" and "b" gives "P\na\nb".
		/// </summary>
		public override string Message
		{
			get
			{
				string message = base.Message;
				
				foreach(string error in _errors)
				{
					message += "\n" + error;
				}
				return message;
			}
		}
	}

	/// <summary>
	/// Thrown when there is a problem validating a distribution package.
	/// </summary>
	public class InvalidDistributionPackageException:ValidationException
	{
		/// <summary>
		/// Only the localized prefix is set here. The actual problems are added afterwards through
		/// CheckValidationForError and reported by ThrowIfNeeded.
		/// </summary>
		public InvalidDistributionPackageException():base(L10n.GetString("Exception.PackageValidation")){}
	}

	/// <summary>
	/// Thrown when there is a problem validating a delivery method
	/// </summary>
	public class InvalidDeliveryMethodException:ValidationException
	{
		public InvalidDeliveryMethodException():base(L10n.GetString("Exception.MethodValidation")){}
	}

	/// <summary>
	///  Thrown when the machines are not added to the task.
	/// </summary>
	public class FailedToAddMachinesToTaskException:ApplicationException
	{
		/// <summary>
		/// The task id is formatted into the localized template through String.Format, so the
		/// resource text supplies the placeholder for it.
		/// </summary>
		public FailedToAddMachinesToTaskException(int taskId):base(String.Format(L10n.GetString("Error.FailedToAddMachinesToTask"),taskId)){}
	}

	/// <summary>
	/// Thrown when an invalid task id is passed into a SchedulerTaskHandler.
	/// </summary>
	public class InvalidTaskIdException:ApplicationException
	{
		/// <summary>
		/// No message is passed, so Message is the default text from ApplicationException.
		/// </summary>
		public InvalidTaskIdException(){}
	}

	/// <summary>
	/// Thrown when a file's hash can not be computed.
	/// </summary>
	public class InvalidHashException:ApplicationException
	{
		/// <summary>
		/// The full path of the file that could not be hashed is formatted into the localized
		/// template.
		/// </summary>
		public InvalidHashException(string fullPath):base(String.Format(L10n.GetString("Error.FailedToHashFile"),fullPath)){}
	}

	/// <summary>
	/// Thrown when an operation is not valid for a new package.
	/// </summary>
	public class InvalidForNewPackageException:ApplicationException
	{
		public InvalidForNewPackageException():base(L10n.GetString("Error.InvalidForNewPackage")){}
	}


	/// <summary>
	/// Thrown when a non SWD task is cancelled.
	/// </summary>
	public class OnlySWDTasksCancelException:ApplicationException
	{
		public OnlySWDTasksCancelException():base(L10n.GetString("Error.OnlySWDCancel")){}
	}

	/// <summary>
	/// Thrown when an empty name is given.
	/// </summary>
	public class EmptyNamesNotAllowedException:ApplicationException
	{
		public EmptyNamesNotAllowedException():base(L10n.GetString("ValidationError.NameCannotBeEmpty")){}
	}

	/// <summary>
	/// Thrown when a task log can not be read.
	/// </summary>
	public class CannotReadTaskLogException:ApplicationException
	{
		/// <summary>
		/// The original exception is passed on as InnerException, so the cause of the failed read
		/// stays available to whoever catches this.
		/// </summary>
		public CannotReadTaskLogException(Exception ex):base(L10n.GetString("Error.TaskLogDoesNotExist"), ex){}
	}

	/// <summary>
	/// Thrown when a task log can not be saved.
	/// </summary>
	public class CannotSaveTaskLogException:ApplicationException
	{
		/// <summary>
		/// Same wrapping as CannotReadTaskLogException: localized text on the outside, the original
		/// failure kept as InnerException.
		/// </summary>
		public CannotSaveTaskLogException(Exception ex):base(L10n.GetString("Error.TaskLogSave"), ex){}
	}

	/// <summary>
	/// Thrown when a task log can not be deleted.
	/// </summary>
	public class CannotDeleteTaskLogException:ApplicationException
	{
		public CannotDeleteTaskLogException(Exception ex):base(L10n.GetString("Error.TaskLogDelete"), ex){}
	}

	/// <summary>
	/// Thrown when an invalid target type is used.
	/// </summary>
	public class InvalidTargetTypeException:ApplicationException
	{
		public InvalidTargetTypeException(){}
	}

	/// <summary>
	/// Thrown when a task has no name.
	/// </summary>
	public class InvalidTaskNameException:ApplicationException
	{
		public InvalidTaskNameException():base(L10n.GetString(true, "Error.TaskNameMissing")){}
	}

	/// <summary>
	/// Problems with a query.
	/// </summary>
	public class InvalidQuery:ApplicationException
	{
		/// <summary>
		/// These static helpers never return normally. They throw a plain ApplicationException
		/// rather than an InvalidQuery, so a catch block for InvalidQuery does not receive them.
		/// </summary>
		public static void LDAPQueryNameException()
		{
			throw new ApplicationException(L10n.GetString(true, "Error.NameRequired"));
		}
		public static void LDAPEmptyQuery()
		{
			throw new ApplicationException(L10n.GetString(true, "Error.EmptyQuery"));
		}
		public InvalidQuery(){}
	}

	/// <summary>
	/// Thrown when a package detection item can not be identified.
	/// </summary>
	public class UnidentifiedPackageDetectionItemException:ApplicationException
	{
		public UnidentifiedPackageDetectionItemException():base(L10n.GetString(true, "Error.UnidentifiedCheck")){}
	}

	/// <summary>
	/// Thrown when there is a problem with package detection.
	/// </summary>
	public class PackageDetectionException:ApplicationException
	{
		public PackageDetectionException(string msg):base(msg){}
	}

	/// <summary>
	/// Thrown when an unknown tool bar button is used.
	/// </summary>
	public class InvalidToolBarButtonException:ApplicationException
	{
		/// <summary>
		/// The unrecognized button name is formatted into the message so the log or user sees which
		/// one it was.
		/// </summary>
		public InvalidToolBarButtonException(string buttonName):base(String.Format(L10n.GetString("Error.InvalidToolBarButton"), buttonName)){}
	}

	/// <summary>
	/// Thrown when a task refers to the specified delivery method.
	/// </summary>
	public class TaskReferencesMethodException:ValidationException
	{
		/// <summary>
		/// Derives from ValidationException, so the formatted method name becomes the prefix and
		/// further errors can be collected before ThrowIfNeeded.
		/// </summary>
		public TaskReferencesMethodException(string methodName):base(String.Format(L10n.GetString("Error.TaskReferencesMethodException"), methodName)){}
	}

	/// <summary>
	/// Thrown when the client refuses to talk to us.
	/// </summary>
	public class UnauthorizedToTalkToClientException:ApplicationException
	{
		/// <summary>
		/// A public field set from the constructor argument so a handler can read the client's
		/// return code. No message is passed, so Message is the default ApplicationException text.
		/// </summary>
		public int RetCode;
		public UnauthorizedToTalkToClientException(int retCode)
		{
			RetCode = retCode;
		}
	}

	/// <summary>
	/// Thrown when the task was canceled.
	/// </summary>
	public class TaskCanceledException:ApplicationException
	{
		public TaskCanceledException(){}
	}

	/// <summary>
	/// Thrown when the client does not support batch packages.
	/// </summary>
	public class ClientDoesntSupportBatchPackages:ApplicationException
	{
		public ClientDoesntSupportBatchPackages(){}
	}

	/// <summary>
	/// Thrown when the client does not support PowerShell packages.
	/// </summary>
	public class ClientDoesntSupportPowerShellPackages:ApplicationException
	{
		public ClientDoesntSupportPowerShellPackages():base(L10n.GetString("Error.PowerShellNotSupported")){}
	}

	/// <summary>
	/// Thrown when the client does not support multiple packages.
	/// </summary>
	public class ClientDoesntSupportMultiplePackages:ApplicationException
	{
		public ClientDoesntSupportMultiplePackages(){}
	}

	/// <summary>
	/// Thrown when something is encountered that the UI should display.
	/// Generally, the Message shown to the user will not be
	/// the same as the Exception.Message (so use .UserMessage instead 
	/// of .Message when showing a message to the user.	
	/// See exceptions that inheirit from this for specifics.
	/// </summary>
	public abstract class WarningException:ApplicationException
	{
		/// <summary>
		/// The class is abstract, so only subclasses are ever constructed. Both constructors pass
		/// the message, and the inner exception if given, straight to ApplicationException.
		/// </summary>
		public WarningException(string msg, Exception innerEx) : base(msg, innerEx) {;}
		public WarningException(string msg) : base(msg) {;}
	}
	/// <summary>
	/// Thrown when a requested package does not exist in the DB.
	/// </summary>
	public class PackageNotFoundException:WarningException
	{
		/// <summary>
		/// The data-layer exception has the same simple name, so it is written fully qualified. It
		/// is kept as InnerException while the user sees the localized text.
		/// </summary>
		public PackageNotFoundException(CyviVia.SWD.Package.Data.PackageNotFoundException ex) 
			: base(L10n.GetString("Error.PackageNotFound"), ex) 
		{}
		public PackageNotFoundException() : base(L10n.GetString("Error.PackageNotFound")) {}
	}

	/// <summary>
	/// Thrown when a file can not be hashed.
	/// </summary>
	public class HashFailedForFileException:ApplicationException
	{
		/// <summary>
		/// Both the file path and e.Message go into the template. e is dereferenced while the
		/// base-constructor argument is built, so it must not be null. The same applies to
		/// CyviviaClientExeException below.
		/// </summary>
		public HashFailedForFileException(string filePath, Exception e) : base(String.Format(L10n.GetString("Error.HashFailedForFile"),filePath, e.Message) ,e) {;}
	}
	
	/// <summary>
	/// Thrown when there is a problem with the client executable.
	/// </summary>
	public class CyviviaClientExeException:ApplicationException
	{
		public CyviviaClientExeException(string filePath, Exception e) : base (String.Format(L10n.GetString("Error.CyviviaClientExe"),filePath, e.Message),e) {;}
	}

	/// <summary>
	/// Thrown when a Mac package does not use HTTP as its default delivery method.
	/// </summary>
	public class MacMustBeHTTPException:ApplicationException
	{
		public MacMustBeHTTPException(): base(L10n.GetString("Validation.MacMustBeHTTP")){;}
	}

	/// <summary>
	/// Thrown when a Linux package does not use HTTP as its default delivery method.
	/// </summary>
	public class LinuxMustBeHTTPException:ApplicationException
	{
		public LinuxMustBeHTTPException(): base(L10n.GetString("Validation.LinuxMustBeHTTP")){;}
	}


	/// <summary>
	/// The task is already active.
	/// </summary>
	public class TaskAlreadyActiveException:ApplicationException
	{
		public TaskAlreadyActiveException(): base(L10n.GetString("Error.CannotStartActiveTask")){;}
	}

	/// <summary>
	/// The task has no targets.
	/// </summary>
	public class TaskMustHaveTargetsException:ApplicationException
	{
		public TaskMustHaveTargetsException(): base(L10n.GetString("Error.TaskMustHaveTargets")) { ;}
	}

	/// <summary>
	/// Could not get dependancies properly
	/// </summary>
	public class FailedToBuildDependencyManifest : ApplicationException
	{
		public FailedToBuildDependencyManifest() : base(L10n.GetString("Error.FailedToBuildDependencyManifest")) {;}
	}
  /// <summary>
  /// The user attempted to delete an active task.
  /// </summary>
  public class CantDeleteActiveTask:WarningException
  {
    public CantDeleteActiveTask():base(L10n.GetString("Information.CannotDeleteActiveTask")){;}
  }
  
  /// <summary>
  /// The user attempted to delete an active task with cancel on.
  /// </summary>
  public class CantDeleteActiveTaskNoCancel:WarningException
  {
	  public CantDeleteActiveTaskNoCancel():base(L10n.GetString("Information.CannotDeleteActiveTaskNoCancel")){;}
  }
  /// <summary>
  /// This package is a dependency or conflict to other packag(es) and cannot be deleted.
  /// </summary>
  public class PackageIsAConflictOrDependencyException:WarningException
  {
		/// <summary>
		/// Static so it can run inside the base-constructor call. It appends a blank line to the
		/// localized heading, then each dependency and then each conflict, each ending in "\r\n". A
		/// null array is skipped. For example, deps {"A"} and conflicts {"B"} give heading +
		/// "\r\n\r\nA\r\nB\r\n".
		/// </summary>
		public static string GetMsg(string[] deps, string[] conflicts)
		{
			string msg = L10n.GetString("Error.PackageIsReferencedAndCannotBeDeleted");
			msg += "\r\n\r\n";
			if (null != deps)
			{
				foreach(string dep in deps)
				msg += dep + "\r\n";
			}
			if (null != conflicts)
			{
				foreach(string conflict in conflicts)
				msg += conflict + "\r\n";
			}
    
			return msg;
		}
    public PackageIsAConflictOrDependencyException(string[] dependencies, string[] conflicts):base(GetMsg(dependencies, conflicts)){;}
  }
	/// <summary>
	/// This package is a dependency or conflict to other packag(es) and cannot be deleted.
	/// </summary>
	public class PackageUninstallException : WarningException
	{
		/// <summary>
		/// Same layout as PackageIsAConflictOrDependencyException.GetMsg, with one list instead of
		/// two. It uses the same heading resource key, and a null array adds nothing after the
		/// blank line.
		/// </summary>
		public static string GetMsg(string[] uninsts)
		{
			string msg = L10n.GetString("Error.PackageIsReferencedAndCannotBeDeleted");
			msg += "\r\n\r\n";
			if (null != uninsts)
			{
				foreach(string uninst in uninsts)
					msg += uninst + "\r\n";
			}
			return msg;
		}
		public PackageUninstallException(string[] uninstalls):base(GetMsg(uninstalls)){;}
	}

	/// <summary>
	/// Thrown when the user attempts to add a package as a dependant 
	/// of itself
	/// </summary>
	public class PackageDependencyException : WarningException
	{
		/// <summary>
		/// The package name is formatted into the localized text for the attempt to make a package
		/// depend on itself.
		/// </summary>
		public PackageDependencyException(string packageName ) : base(String.Format(L10n.GetString("Error.PackageDependencyException"), packageName)) { ;}
	}

	/// <summary>
	/// Thrown when the user attempts to delete a task that contains a reference
	/// to the specified package.
	/// </summary>
	public class TaskReferencesPackageException : WarningException
	{
		public TaskReferencesPackageException(string packageName ) : base(string.Format(L10n.GetString("Error.TaskReferencesPackageException"), packageName)) { ;}
	}

	/// <summary>
	/// Thrown when a Task does not exist.
	/// </summary>
	public class TaskNotFoundException:WarningException
	{
		private int _taskId;
		/// <summary>
		/// The message does not contain the id. Handlers that need to know which task was missing
		/// read it back through TaskId.
		/// </summary>
		public TaskNotFoundException(int taskId):base(L10n.GetString("Error.CantGetTask"))
		{_taskId = taskId;}
		public int TaskId{get{return _taskId;}}
	}
	/// <summary>
	/// Thrown when a delivery method does not exist.
	/// </summary>
	public class DeliveryMethodNotFoundException:WarningException
	{
		public DeliveryMethodNotFoundException():base(L10n.GetString("Error.DeliveryMethodNotFound")){}
	}


  /// <summary>
  /// Thrown when one of the (5) SAD percentages are invalid.
  /// </summary>
  public class InvalidSADPercentageException:WarningException
  {
    public InvalidSADPercentageException():base(L10n.GetString("Warning.InvalidSADPercentage")){}
  }

	/// <summary>
	/// Thrown when a scheduled task does not exist.
	/// </summary>
	public class ScheduledTaskNotFoundException:WarningException
	{
		public ScheduledTaskNotFoundException():base(L10n.GetString("Error.ScheduledTaskNotFound")){}
	}
	public class CantDeleteQueryUsedByTask:ApplicationException
	{
		/// <summary>
		/// Puts the localized heading first, then one task name per line using Environment.NewLine.
		/// An empty array leaves only the heading. A null array makes the foreach throw
		/// NullReferenceException while the constructor's base argument is being built.
		/// </summary>
		private static string MessageWithTaskList(string[] tasks)
		{
			string message = L10n.GetString("CantDeleteQueryUsedByListedTasks") + System.Environment.NewLine;
			foreach(string task in tasks)
			{
				message += task + System.Environment.NewLine;
			}
			return message;
		}

		public CantDeleteQueryUsedByTask():base(L10n.GetString("CantDeleteQueryUsedByTask")){;}
		/// <summary>
		/// Use this overload when the names of the tasks using the query are known; the
		/// parameterless one gives only the generic text.
		/// </summary>
		public CantDeleteQueryUsedByTask(string[] tasks) : base(MessageWithTaskList(tasks)){}
	}
	public class CantDeleteDirectoryQueriesUsedByTask:ApplicationException
	{
		/// <summary>
		/// foreach casts each ArrayList element to string, so any element that is not a string
		/// throws InvalidCastException before the exception itself exists.
		/// </summary>
		private static string MessageWithQueryList(ArrayList queries)
		{
			string message = L10n.GetString("Directory.CantDeleteDirectory") + System.Environment.NewLine;
			foreach(string query in queries)
			{
				message += query + System.Environment.NewLine;
			}
			return message;
		}
		public CantDeleteDirectoryQueriesUsedByTask(ArrayList queries):base(MessageWithQueryList(queries)){}
	}

  /// <summary>
  /// Thrown when the user attempts to create a static group with the 
  /// same name as an existing one.
  /// </summary>
  public class CustomGroupDuplicateException:ApplicationException
  {
    public CustomGroupDuplicateException():base(L10n.GetString("Exception.Group.DuplicateName")){}
  }
  /// <summary>
  /// Thrown if you try to add machines to a group that is not empty.
  /// </summary>
  public class CustomGroupNotEmptyException:ApplicationException
  {
	  /// <summary>
	  /// No message is passed, so Message is the default ApplicationException text.
	  /// </summary>
	  public CustomGroupNotEmptyException(){;}
  }
  /// <summary>
  /// Thrown when ip address does not match expected pattern.
  /// </summary>
  public class IPAddressInvalid : ApplicationException
  {
    public IPAddressInvalid() : base(L10n.GetString("Exception.InvalidIPAddress")) {;}
  }
  /// <summary>
  /// Thrown when ip address range is not valid.
  /// </summary>
  public class IPAddressRangeInvalid : ApplicationException
  {
    public IPAddressRangeInvalid() : base(L10n.GetString("Exception.InvalidIPAddressRange")) {;}
  }

  /// <summary>
  /// Thrown when we can't get verification that NT credentials are 
  /// in the database and are encrypted.
  /// </summary>
  public class FailedToSecureCredentials : ApplicationException
  {
    public FailedToSecureCredentials() : base(L10n.GetString("Exception.FailedToSecureCredentials")) {;}
  }

  /// <summary>
  /// Thrown when we aren't authenticated and try to browse
  /// </summary>
  public class UNCAuthenticationNotInitialized : ApplicationException
  {
	  public UNCAuthenticationNotInitialized() : base(L10n.GetString("Exception.UNCAuthenticationNotInitialized")) {;}
  }

  /// <summary>
  /// Thrown when a blank path is passed into EditBrowse.
  /// </summary>
  public class EmptyBrowsePathException : ApplicationException
  {
	  public EmptyBrowsePathException() : base(L10n.GetString("Exception.EmptyBrowsePath")) {;}
  }
  
  /// <summary>
  /// Thrown when a UNC path is not valid.
  /// </summary>
  public class InvalidUNCPathException : ApplicationException
  {
    public InvalidUNCPathException() : base(L10n.GetString("Exception.InvalidUNCPath")) {;}
  }

  /// <summary>
  /// Thrown when a file can not be extracted from a CAB file.
  /// </summary>
  public class FailedToExtractFileFromCab : ApplicationException
  {
    /// <summary>
    /// The file name and the CAB path fill the template in that order.
    /// </summary>
    public FailedToExtractFileFromCab(string filename,string cabPathname) : base(string.Format(L10n.GetString("Exception.FailedToExtractFile"), filename, cabPathname)) {;}
  }
  /// <summary>
  /// Thrown when a CAB file manifest can not be built.
  /// </summary>
  public class ErrorBuildingCABFileManifest:ApplicationException
  {
    /// <summary>
    /// The source file and destination file fill the template in that order.
    /// </summary>
    public ErrorBuildingCABFileManifest(string originalFile, string destFile) : base (String.Format(L10n.GetString("Exception.FailedToBuildCABManifest"), originalFile, destFile)){;}
  }

  /// <summary>
  /// Thrown when no connection string is set.
  /// </summary>
  public class ConnectionStringNotSetException : ApplicationException
  {
	  public ConnectionStringNotSetException() : base(L10n.GetString("EmptyConnectionString")){}
  }  

  /// <summary>
  /// Thrown when an invalid user is chosen
  /// </summary>
public class InvalidUserSpecifiedException : ApplicationException
{
  public InvalidUserSpecifiedException() : base(L10n.GetString("Exception.InvalidUser")) { }
}  

  /// <summary>
  /// Thrown when the user lacks the software distribution right
  /// </summary>
public class UserDoesNotHaveSoftwareDistributionRightException : ApplicationException
{
public UserDoesNotHaveSoftwareDistributionRightException () : base(L10n.GetString("Exception.UserDoesNotHaveSWDRight")) { }
}  

	/// <summary>
	/// Thrown when an invalid package type is specified.
	/// </summary>
	public class InvalidPackageTypeException : ApplicationException
	{
		public InvalidPackageTypeException () : base(L10n.GetString("Exception.InvalidPackageType")) { }
	}  

	/// <summary>
	/// Thrown when an invalid delivery method type is specified.
	/// </summary>
	public class InvalidDeliveryMethodTypeException : ApplicationException
	{
		public InvalidDeliveryMethodTypeException () : base(L10n.GetString("Exception.InvalidDeliveryMethodType")) { }
	}  

  /// <summary>
  /// Thrown when no policies or configuration policies exist
  /// </summary>
  public class TaskMustUsePolicy  : ApplicationException
  {
    public TaskMustUsePolicy() : base(L10n.GetString("Error.TaskMustUsePolicy")) {}
  }
  /// <summary>
  /// Thrown when virtual application is not supported
  /// </summary>
  public class VirtualApplicationNotSupportedException  : ApplicationException
  {
    public VirtualApplicationNotSupportedException () : base(L10n.GetString("Exception.VirtualApplicationsNotSupported")) {}
  }

  /// <summary>
  /// Thrown when validation of a package fails
  /// </summary>
  public class FailedToValidatePackageException : ApplicationException
  {
    public FailedToValidatePackageException () : base(L10n.GetString("Exception.ValidatingPackage")) {}
  }

  /// <summary>
  /// Thrown when Windows Script Host applications is not supported
  /// </summary>
  public class WindowsScriptHostApplicationNotSupportedException  : ApplicationException
  {
	public WindowsScriptHostApplicationNotSupportedException() : base(L10n.GetString("Exception.WSHApplicationsNotSupported")) {}
  }
}
