/*
 * A plain holder for one product's name, version, quantity, expiration and feature list, with
 * every field public and given a default.
 */
using System;
using System.Collections;
using System.Data.OleDb;
using System.Data.SqlClient;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.Database;


namespace CyviVia.ManagementSuite.Database
{
    public class Product
    {
        public string Name = String.Empty;
        public string Version = String.Empty;
        public int Quantity;
        public string DisplayQuantity = String.Empty;
        /// <summary>
        /// Starts at DateTime.MaxValue until a caller assigns a date.
        /// </summary>
        public DateTime UtcExpirationDate = DateTime.MaxValue;
        public ArrayList Features = new ArrayList();
    }

}
