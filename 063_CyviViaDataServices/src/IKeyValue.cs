/*
 * Declares disposable key-value storage where each entry is addressed by an application name plus
 * a key, with typed get and set pairs and a delete.
 */
namespace CyviVia.DataServices {
    using CyviVia.ManagementSuite;
    using System;

    #region Interface definition

	/// <summary>
	/// Defines a class to do key-value pairs
	/// </summary>
    public interface IKeyValue : IDisposable {
        string GetStringValue(string application, string key);
        /// <summary>
        /// Setters report their outcome as a bool, while getters return the value directly.
        /// </summary>
        bool SetStringValue(string application, string key, string val);

        int GetIntValue(string application, string key);
        bool SetIntValue(string application, string key, int val);

        byte[] GetByteArrayValue(string application, string key);
        bool SetByteArrayValue(string application, string key, byte[] val);

        void DeleteValue(string application, string key);
    }
    #endregion
}
