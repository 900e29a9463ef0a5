// SQL Server through OLE DB goes to the SqlServerOleDb stand-in.
global using OleDbConnection = SqlServerOleDb.OleDbConnection;
global using OleDbSchemaGuid = SqlServerOleDb.OleDbSchemaGuid;
