// SQL Server through OLE DB is served here by the stand-in in stubs/SqlServerOleDb.
// OleDbType still comes from System.Data; a "using System.Data.OleDb;" inside a namespace block
// would win over these aliases, so files of this project import it only at file level.
global using System.Data.OleDb;
global using OleDbConnection = SqlServerOleDb.OleDbConnection;
global using OleDbCommand = SqlServerOleDb.OleDbCommand;
global using OleDbParameter = SqlServerOleDb.OleDbParameter;
global using OleDbParameterCollection = SqlServerOleDb.OleDbParameterCollection;
global using OleDbDataAdapter = SqlServerOleDb.OleDbDataAdapter;
global using OleDbDataReader = SqlServerOleDb.OleDbDataReader;
global using OleDbTransaction = SqlServerOleDb.OleDbTransaction;
global using OleDbException = SqlServerOleDb.OleDbException;
global using OleDbSchemaGuid = SqlServerOleDb.OleDbSchemaGuid;
