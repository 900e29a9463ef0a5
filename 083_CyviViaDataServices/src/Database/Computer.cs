/*
 * Removes computers from the inventory database by passing them and a connection string to a
 * native recordset component. The constructor creates both, and DeleteDevices uses them on each
 * call.
 */
namespace CyviVia.DataServices.Database
{
    using System.Collections;
    using IDALLib;
    using CyviVia.DataServices;
    using CyviVia.ManagementSuite.Diagnostics;
    using System;

    internal class Computer : IComputer, IDisposable
    {
        // Properties
        private IDALLib.IDALRecordsetClass IDAL
        {
            get
            {
                return this._idal;
            }
            set
            {
                this._idal = value;
            }
        }

        // Methods
        public Computer()
        {
            // Only the connection string of this connection is used, and it is passed to the
            // native component on every delete.
            this._connection = new DbConnection(DbConnection.GetCoreName());
            this.IDAL = new IDALRecordsetClass();
        }

        ~Computer()
        {
            this.Dispose(false);
        }

        private void Dispose(bool disposing)
        {
            lock (this)
            {
            }
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            this.Dispose(true);
        }

        public void DeleteDevices(ArrayList computers)
        {
            // ToArray copies the list into an object array, held as object so it can be passed by
            // reference as a COM variant; a null list throws here.
            object vallist = computers.ToArray();
            this.IDAL.DeleteDevices(this._connection.ConnectionString, ref vallist);
        }

        // Fields
        private DbConnection _connection;
        private IDALLib.IDALRecordsetClass _idal;
    }
}
