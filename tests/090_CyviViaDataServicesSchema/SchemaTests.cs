using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using CyviVia.DataServices;
using Microsoft.Win32;
using Xunit;

namespace Tests.DataServicesSchema
{
    [Collection("DataServices database")]
    public class SchemaTests
    {
        private const string Xml = @"<schema version=""9.0"">
  <table name=""SchemaProbe"">
    <column name=""SchemaProbe_Idn"" type=""int"" identity=""yes"" />
    <column name=""Name"" type=""varchar(50)"" null=""no"" />
    <column name=""Notes"" type=""varchar(max)"" />
    <column name=""Memo"" type=""text"" />
    <column name=""Added"" type=""datetime"" default=""GETDATE()"" />
    <column name=""Icon"" type=""image"" />
    <column name=""Hash"" type=""binary(16)"" />
    <column name=""Flag"" type=""bit"" default=""0"" />
    <primaryKey><primaryKeyColumn column=""SchemaProbe_Idn"" /></primaryKey>
  </table>
</schema>";

        private static string ConnectionString()
        {
            return new DbConnection(DbConnection.GetCoreName()).ConnectionString;
        }

        [Fact]
        public void CreateDatabaseBuildsTablesFromXmlAndAnswersSchemaQuestions()
        {
            string cs = ConnectionString();
            string file = Path.Combine(Path.GetTempPath(), "schemaprobe-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(file, Xml);
            using (ISchema schema = DBProvider.GetSchemaInstance())
            {
                schema.InitializeConnection(cs);
                if (schema.DoesTableExist("SchemaProbe")) schema.DropTable("SchemaProbe");
                schema.SetSchemaValues(new Dictionary<string, string> { { "IsUnicode", "true" } });
                schema.CreateDatabase(file, cs);

                schema.InitializeConnection(cs);
                Assert.True(schema.DoesTableExist("SchemaProbe"));
                Assert.True(schema.DoesColumnExist("SchemaProbe", "Name"));
                Assert.False(schema.DoesColumnExist("SchemaProbe", "Missing"));
                Assert.True(schema.TableExists(cs, "SchemaProbe"));
                Assert.Equal("SchemaProbe_Idn", schema.GetIdentityColumn("SchemaProbe"), true);
            }
            File.Delete(file);
        }
    

        [Fact]
        public void TheCoresRegistrySettingsWithTheirStoredPasswordOpenTheDatabase()
        {
            CyviVia.DataServices.Schema.DbConnection settings = new CyviVia.DataServices.Schema.DbConnection(Environment.MachineName);

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(settings.RootRegistryKey + @"\Local"))
                Assert.Equal(key.GetValue("Password"), settings.password);
            using (SqlServerOleDb.OleDbConnection connection = new SqlServerOleDb.OleDbConnection(settings.ConnectionString))
            {
                connection.Open();
                Assert.Equal(settings.database, connection.Database);
            }
        }

        [Fact]
        public void SchemaQuestionsAnswerFromTheDatabaseCatalog()
        {
            using (ISchema schema = DBProvider.GetSchemaInstance())
            {
                schema.InitializeConnection(ConnectionString());
                Assert.True(schema.DoesTableExist("QueryFields"));
                Assert.False(schema.DoesTableExist("NoSuchTable"));
                Assert.True(schema.DoesColumnExist("QueryFields", "BNFFields"));
                Assert.False(schema.DoesColumnExist("QueryFields", "NoSuchColumn"));
            }
        }
        [Fact]
        public void AReaderFromTheSchemaDatabaseReadsItsRows()
        {
            using (IDataReader reader = new CyviVia.DataServices.Schema.Database(ConnectionString()).ExecuteReader("select 7"))
            {
                Assert.True(reader.Read());
                Assert.Equal(7, Convert.ToInt32(reader[0]));
            }
        }
    }
}
