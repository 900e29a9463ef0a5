using System;
using System.Collections.Generic;
using System.IO;
using CyviVia.DataServices;
using Xunit;

namespace Tests.DataServicesSchema
{
    [Collection("DataServices database")]
    public class SchemaTests
    {
        private const string Xml = @"<schema>
  <table name=""SchemaProbe"">
    <column name=""SchemaProbe_Idn"" type=""int"" null=""no"" />
    <column name=""Name"" type=""varchar(50)"" />
    <primaryKey><primaryKeyColumn column=""SchemaProbe_Idn"" /></primaryKey>
  </table>
</schema>";

        private static string ConnectionString()
        {
            return new DbConnection(DbConnection.GetCoreName()).ConnectionString;
        }

        [Fact(Skip = "Needs the SqlServerOleDb stand-in to take SQL Server DDL: SET ANSI_PADDING, identity, nvarchar/datetime/image types, 0x80 literals")]
        public void CreateDatabaseBuildsTablesFromXmlAndAnswersSchemaQuestions()
        {
            string cs = ConnectionString();
            string file = Path.Combine(Path.GetTempPath(), "schemaprobe-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(file, Xml);
            using (ISchema schema = DBProvider.GetSchemaInstance())
            {
                schema.InitializeConnection(cs);
                if (schema.DoesTableExist("SchemaProbe")) schema.DropTable("SchemaProbe");
                schema.SetSchemaValues(new Dictionary<string, string> { { "IsUnicode", "false" } });
                schema.CreateDatabase(file, cs);

                schema.InitializeConnection(cs);
                Assert.True(schema.DoesTableExist("SchemaProbe"));
                Assert.True(schema.DoesColumnExist("SchemaProbe", "Name"));
                Assert.False(schema.DoesColumnExist("SchemaProbe", "Missing"));
                Assert.True(schema.TableExists(cs, "SchemaProbe"));
            }
            File.Delete(file);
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
    }
}
