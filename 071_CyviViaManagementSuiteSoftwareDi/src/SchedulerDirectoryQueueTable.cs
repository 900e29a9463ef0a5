/*
 * Stores named directory queue handlers in the SchedulerDirQueue table, each with an executable,
 * parameters, relative directory, search filter, processing delay and a flags value kept in the
 * Silent column. SetQueueHandler inserts or updates by name, RemoveQueueHandler deletes by name,
 * and GetQueueHandlers returns every row for QueueEntryFromRow to unpack into separate variables.
 * All statements use positional ? placeholders, which are filled in order from string lists, and
 * each call opens and disposes its own database.
 */
using System;
using System.Data;


namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
	
	/// <summary>
	/// Data access object for managing rows relating to subclasses of DirectorySchedulerQueue
	/// in the database
	/// </summary>
	public class SchedulerDirectoryQueueTable
	{
    /// <summary>
    /// Returns the key of the handler with the given name, which SetQueueHandler reads as an
    /// integer.
    /// </summary>
    protected static string FindQueueHandlerSql = "select SchedulerDirQueue_Idn from SchedulerDirQueue where Name = ?";
    protected static string InsertQueueHandlerSql = "insert into SchedulerDirQueue (Name, Executable, Parameters, RelativeDir, SearchFilter, ProcessingDelay, Silent) values ( ?, ?, ?, ?, ?, ?, ?)";
    protected static string UpdateQueueHandlerSql = "update SchedulerDirQueue set Executable = ?, Parameters = ?, RelativeDir = ?, SearchFilter = ?, ProcessingDelay = ?, Silent = ? where SchedulerDirQueue_Idn = ?";
    protected static string DeleteQueueHandlerSql = "delete from SchedulerDirQueue where Name = ?";
    protected static string SelectHandlersSql = "select * from SchedulerDirQueue";
    protected CyviVia.ManagementSuite.Data.DatabaseProvider _provider;
    public SchedulerDirectoryQueueTable(string connectionString) {
      _provider = new CyviVia.ManagementSuite.Data.DatabaseProvider( connectionString );
    }
    public void SetQueueHandler(string name, string executable, string parameters, string relativePath, string searchFilter, int processingDelay) {
      // Passes a flags value of 0, which ends up in the Silent column.
      SetQueueHandler(name, executable, parameters, relativePath, searchFilter, processingDelay, 0);
    }
    public void SetQueueHandler(string name, string executable, string parameters, string relativePath, string searchFilter, int processingDelay, int processCreationFlags) {
      using(CyviVia.ManagementSuite.Database.CyviViaDatabase database = _provider.Database) {
        System.Collections.ArrayList args = new System.Collections.ArrayList(new string[]{name});
        // The scalar is the existing row's SchedulerDirQueue_Idn, and the code treats 0 as meaning
        // no handler of that name exists.
        int cnt = database.ExecuteScalarStringParameters(FindQueueHandlerSql, 0, args);
        if(cnt == 0) {
          // Values follow the insert column order, and the delay and flags are sent as strings
          // like every other argument.
          args = new System.Collections.ArrayList(new string[]{name, executable, parameters, relativePath, searchFilter, processingDelay.ToString(), processCreationFlags.ToString()});
          database.ExecuteNonQueryStringParameters(InsertQueueHandlerSql, args);
        }
        else {
          // The found key goes last to fill the where clause; for example, key 7 updates only the
          // row whose Idn is 7 and leaves Name unchanged.
          args = new System.Collections.ArrayList(new string[]{executable, parameters, relativePath, searchFilter, processingDelay.ToString(), processCreationFlags.ToString(), cnt.ToString()});
          database.ExecuteNonQueryStringParameters(UpdateQueueHandlerSql, args);
        }
      }
    }
    public void RemoveQueueHandler(string name) {
      using(CyviVia.ManagementSuite.Database.CyviViaDatabase database = _provider.Database) {
        System.Collections.ArrayList args = new System.Collections.ArrayList(new string[]{name});
        database.ExecuteNonQueryStringParameters(DeleteQueueHandlerSql, args);
      }
    }
    public System.Data.DataTable GetQueueHandlers() {
      using(CyviVia.ManagementSuite.Database.CyviViaDatabase database = _provider.Database) {
        return database.ExecuteDataTable(SelectHandlersSql);
      }
    }
    public static void QueueEntryFromRow(
      System.Data.DataRow row, 
      ref string name, 
      ref string executable, 
      ref string parameters, 
      ref string relativePath, 
      ref string searchFilter, 
      ref int processingDelay, 
      ref int silent) {

      name = System.Convert.ToString(row["Name"]);
      executable = System.Convert.ToString(row["Executable"]);
      relativePath = System.Convert.ToString(row["RelativeDir"]);
      searchFilter = System.Convert.ToString(row["SearchFilter"]);
      // Parameters, ProcessingDelay and Silent may be null in the table and then default to an
      // empty string or 0; the other four columns are converted as they are.
      if(System.DBNull.Value != row["Parameters"])
        parameters = System.Convert.ToString(row["Parameters"]);
      else
        parameters = "";

      if(System.DBNull.Value != row["ProcessingDelay"])
        processingDelay = System.Convert.ToInt32(row["ProcessingDelay"]);
      else
        processingDelay = 0;

      if(System.DBNull.Value != row["Silent"])
        silent = System.Convert.ToInt32(row["Silent"]);
      else
        silent = 0;
    }
  }
}
