/*
 * Declares a disposable contract with two recalculation methods, each taking a flag to force the
 * work.
 */
namespace CyviVia.DataServices {
    using System;

    #region Interface definition
	public interface ISLM : IDisposable
	{
        void CalculateCompliance(bool forceCompliance);

        void ResolveComputerGroupRelationships(bool forceCalculation);
    }
    #endregion
}
