// SQL Server through OLE DB goes to the SqlServerOleDb stand-in; kernel32 INI reads go to Kernel32Ini.
// OleDbType still comes from System.Data (OleDbSchemaGuid does not: Mono leaves its values empty).
global using OleDbConnection = SqlServerOleDb.OleDbConnection;
global using OleDbCommand = SqlServerOleDb.OleDbCommand;
global using OleDbParameter = SqlServerOleDb.OleDbParameter;
global using OleDbParameterCollection = SqlServerOleDb.OleDbParameterCollection;
global using OleDbDataAdapter = SqlServerOleDb.OleDbDataAdapter;
global using OleDbDataReader = SqlServerOleDb.OleDbDataReader;
global using OleDbTransaction = SqlServerOleDb.OleDbTransaction;
global using OleDbException = SqlServerOleDb.OleDbException;
global using OleDbSchemaGuid = SqlServerOleDb.OleDbSchemaGuid;
global using static Kernel32Ini.Kernel32;
global using System.Data.OleDb;
