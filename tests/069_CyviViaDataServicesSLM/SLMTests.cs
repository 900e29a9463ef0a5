using System;
using System.Collections.Generic;
using System.Reflection;
using CyviVia.DataServices;
using Xunit;

namespace Tests.DataServicesSLM
{
    /// <summary>Needs the database of db/start-database.sh and its registry settings.</summary>
    public class SLMTests
    {
        private class RecordingEngine : SLMComplianceLib.ISLMComplianceClass
        {
            public readonly List<string> Calls = new List<string>();
            public void SetConnection(string connectionString) { Calls.Add("connect " + connectionString); }
            public void CalculateAllCompliance(int forceCompliance) { Calls.Add("calculate " + forceCompliance); }
            public void ResolveComputerGroupRelationships(int forceCalculation) { Calls.Add("resolve " + forceCalculation); }
        }

        [Fact]
        public void ComplianceRunsOnTheCoreDatabaseOfThisMachine()
        {
            var engine = new RecordingEngine();
            var slm = (CyviVia.DataServices.SLM.SLM)DBProvider.GetSLMInstance();
            slm.SLMCOM = engine;

            slm.CalculateCompliance(true);
            slm.CalculateCompliance(false);

            var settings = new DbConnection(Environment.MachineName);
            Assert.Equal(4, engine.Calls.Count);
            Assert.Contains("initial catalog=" + settings.database + ";", engine.Calls[0]);
            Assert.Equal("calculate 1", engine.Calls[1]);
            Assert.Equal(engine.Calls[0], engine.Calls[2]);
            Assert.Equal("calculate 0", engine.Calls[3]);

            // Disposing lets go of the database the connection string was read through.
            slm.Dispose();
            Assert.Null(typeof(CyviVia.DataServices.SLM.SLM).GetField("_database", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(slm));
        }
    }
}
