/*
 * Declares a disposable contract whose one method takes an untyped ArrayList of devices to delete.
 */
namespace CyviVia.DataServices {
    using System;
    using System.Collections;

    #region Interface definition

        /// <summary>
        /// Implemented by Provider
        /// </summary>
        public interface IComputer : IDisposable {
        void DeleteDevices(ArrayList computer);
    }
    #endregion
}
