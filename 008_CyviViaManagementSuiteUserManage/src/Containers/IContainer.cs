/*
 * Containers implement XML round-trips and row loading; SetPropertyValue assigns a property by its
 * name from an untyped value.
 */
using System.Collections.Generic;
using System.Data;

namespace CyviVia.ManagementSuite.UserManagement.Common.Containers {
    public interface IContainer {
        string ToXml<T>();
        T FromXml<T>(string xml);
        /// <summary>
        /// The new() constraint lets implementations construct each result instance before filling
        /// it.
        /// </summary>
        T PopulateFromRow<T>(DataRow row) where T : IContainer, new();
        List<T> PopulateFromTable<T>(DataTable table) where T : IContainer, new();
        void SetPropertyValue<T>(string propertyName, object value);
    }
}
