using System;

namespace SLMComplianceLib
{
    /// <summary>The compliance engine's COM interface, with the members its callers use.</summary>
    public interface ISLMComplianceClass
    {
        void SetConnection(string connectionString);
        void CalculateAllCompliance(int forceCompliance);
        void ResolveComputerGroupRelationships(int forceCalculation);
    }

    /// <summary>
    /// Plain stand-in for the engine: it keeps the connection it is given and counts the requests;
    /// the compliance figures themselves are not computed here. A request without a connection
    /// fails, as the engine cannot reach the database then.
    /// </summary>
    public class SLMComplianceClassClass : ISLMComplianceClass
    {
        public string ConnectionString { get; private set; }
        public int Calculations { get; private set; }
        public int Resolutions { get; private set; }

        public void SetConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public void CalculateAllCompliance(int forceCompliance)
        {
            RequireConnection();
            Calculations++;
        }

        public void ResolveComputerGroupRelationships(int forceCalculation)
        {
            RequireConnection();
            Resolutions++;
        }

        private void RequireConnection()
        {
            if (string.IsNullOrEmpty(ConnectionString))
                throw new InvalidOperationException("No database connection was set.");
        }
    }
}
