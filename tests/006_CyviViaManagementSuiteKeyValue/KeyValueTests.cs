using System;
using CyviVia.DataServices;
using CyviVia.ManagementSuite.KeyValue;
using Xunit;

namespace Tests.ManagementSuiteKeyValue
{
    /// <summary>Needs the database of db/start-database.sh and its registry settings.</summary>
    public class KeyValueTests
    {
        private readonly KeyValue _keyValue = new KeyValue();
        private readonly string _connectionString = new DbConnection(Environment.MachineName).ConnectionString;
        private readonly string _application = "Tests.006." + Guid.NewGuid().ToString("N");

        [Fact]
        public void TypedValuesRoundTripWithNamesMatchedWithoutCase()
        {
            Assert.True(_keyValue.SetIntValue(_connectionString, _application, "Retries", 5));
            Assert.True(_keyValue.SetStringValue(_connectionString, _application, "Share", "it's \\\\core\\share"));
            Assert.True(_keyValue.SetByteArrayValue(_connectionString, _application, "Blob", new byte[] { 0, 1, 255 }));
            Assert.True(_keyValue.SetStringArrayValue(_connectionString, _application, "List", new[] { "a", "b" }));

            Assert.Equal(5, _keyValue.GetIntValue(_connectionString, _application.ToUpper(), "RETRIES"));
            Assert.Equal("it's \\\\core\\share", _keyValue.GetStringValue(_connectionString, _application, "share"));
            Assert.Equal(new byte[] { 0, 1, 255 }, _keyValue.GetByteArrayValue(_connectionString, _application, "Blob"));
            Assert.Equal(new[] { "a", "b" }, _keyValue.GetStringArrayValue(_connectionString, _application, "List"));

            Assert.True(_keyValue.SetIntValue(_connectionString, _application, "Retries", 7));
            Assert.Equal(7, _keyValue.GetIntValue(_connectionString, _application, "Retries"));
        }

        [Fact]
        public void CachedReadsSeeLaterChanges()
        {
            _keyValue.SetStringValue(_connectionString, _application, "Mode", "first");
            Assert.Equal("first", _keyValue.GetStringValueFromCache(_connectionString, _application, "Mode"));

            _keyValue.SetStringValue(_connectionString, _application, "Mode", "second");
            _keyValue.SetIntValue(_connectionString, _application, "Count", 3);

            Assert.Equal("second", _keyValue.GetStringValueFromCache(_connectionString, _application, "Mode"));
            Assert.Equal(3, _keyValue.GetIntValueFromCache(_connectionString, _application, "Count"));
        }

        [Fact]
        public void MissingOrDeletedKeyThrowsKeyValueException()
        {
            _keyValue.SetIntValue(_connectionString, _application, "Gone", 1);
            _keyValue.DeleteValue(_connectionString, _application, "Gone");

            Assert.Throws<KeyValueException>(() => _keyValue.GetIntValue(_connectionString, _application, "Gone"));
            Assert.Throws<KeyValueException>(() => _keyValue.GetStringValueFromCache(_connectionString, _application, "Never"));
        }

        [Fact]
        public void AKeyDeletedAfterItWasCachedIsGoneFromCachedReads()
        {
            _keyValue.SetIntValue(_connectionString, _application, "Dropped", 1);
            Assert.Equal(1, _keyValue.GetIntValueFromCache(_connectionString, _application, "Dropped"));
            _keyValue.DeleteValue(_connectionString, _application, "Dropped");

            Assert.Throws<KeyValueException>(() => _keyValue.GetIntValueFromCache(_connectionString, _application, "Dropped"));
        }
    }
}
