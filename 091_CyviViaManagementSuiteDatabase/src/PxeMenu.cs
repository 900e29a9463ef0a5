/*
 * Exposes PXE menu rows to COM callers: AddItem inserts or updates a PxeMenu row, DeleteItem
 * removes one, and FindFirstItem and FindNextItem walk a result set one row at a time.
 * FindFirstItem loads a query result into the table held by _pxeMenu, and FindNextItem then reads
 * rows from that same table, so FindFirstItem must run first. Every public method catches its
 * exceptions, logs them through RollingLog and reports failure by its return value instead of
 * throwing.
 */
using System;
using System.Data;
using System.Runtime.InteropServices;

namespace CyviVia.ManagementSuite.Database
{
#region IPxeMenu Interface

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("E9F46727-EF05-4e97-9BA5-A362A22CE4D8")]
    public class PxeMenu : IPxeMenu
    {
        /// <summary>
        /// Holds the result table between FindFirstItem and the later FindNextItem calls; it is
        /// released when either of them fails.
        /// </summary>
        ThreadTable _pxeMenu = new ThreadTable();
        /// <summary>
        /// Calls CyviViaDatabase.Get on every access, which opens from the registry when no
        /// connection exists and throws DatabaseException when that also fails.
        /// </summary>
        public CyviViaDatabase db { get { return CyviViaDatabase.Get(); } }

        public int AddItem(PxeMenuItem item)
        {
            try
            {
                int PxeMenuIDN = -1;
                // An idn of -1 marks an unsaved item, so it is inserted and the id from
                // ExecuteInsert is returned; any other idn updates that row and returns the same
                // idn.
                if (item.idn == -1)
                {
                    // New Item
                    string[] InsertMembers = {
                                                "PxeMenuParent_Idn",
                                                "PxeMenuName",
                                                "PxeMenuMAScript_Guid"
                                            };

                    PxeMenuIDN = db.ExecuteInsert("PxeMenu", InsertMembers, new object[] {item.parentIdn, item.name, item.guid} );
                }
                else
                {
                    // Update Item
                    string[] SetMembers = {
                                                "PxeMenuParent_Idn",
                                                "PxeMenuName",
                                                "PxeMenuMAScript_Guid"
                                          };

                    db.ExecuteUpdate("PxeMenu", SetMembers, new object[] { item.parentIdn, item.name, item.guid }, item.idn);
                    PxeMenuIDN = item.idn;
                }

                return PxeMenuIDN;
            }
            catch(Exception ex)
            {
                ProcessException(ex);
                // Failure returns -1, the same value used as the idn of an unsaved item.
                return -1;
            }
        }

        public bool DeleteItem(int idn)
        {
            try
            {
                db.ExecuteDelete("PxeMenu", idn);
                return true;
            }
            catch(Exception ex)
            {
                ProcessException(ex);
                
                return false;
            }
        }


        public bool FindFirstItem(string query, out PxeMenuItem item)
        {
            CyviViaDatabase database = CyviViaDatabase.Get();
            string sqlQuery = query;

            try
            {
                // The query text is run as given; the parameterless overload orders by PxeMenu_idn
                // so rows come back in id order.
                _pxeMenu.Get().Table = database.ExecuteDataTable(sqlQuery);

                return FindNextItem(out item);
            }
            catch (Exception ex)
            {
                _pxeMenu.Release();

                item = new PxeMenuItem();
                ProcessException(ex);
                return false;
            }
        }

        public bool FindFirstItem( out PxeMenuItem item)
        {
            string sqlQuery;

            sqlQuery = "select * from PxeMenu order by PxeMenu_idn";

            return FindFirstItem(sqlQuery, out item);
        }

        public bool FindNextItem(out PxeMenuItem item)
        {
            try
            {
                // Reaching the end yields an empty item and false, which is how callers detect
                // that the last row was read.
                if (_pxeMenu.Get().IsEnd)
                {
                    item = new PxeMenuItem();
                    return false;
                }

                return GetPxeMenuDataFromRow(_pxeMenu.Get().GetNextRow(), out item);
            }
            catch (Exception ex)
            {
                _pxeMenu.Release();

                item = new PxeMenuItem();
                ProcessException(ex);
                return false;
            }
        }

        private bool GetPxeMenuDataFromRow(DataRow row, out PxeMenuItem item)
        {
            item = new PxeMenuItem();
            if (row == null)
            {
                return false;
            }

            try
            {
                item.idn = Convert.ToInt32(row["PXEMENU_IDN"]);
                item.parentIdn = Convert.ToInt32(row["PXEMENUPARENT_IDN"]);
                // Columns are read by upper-case name; a null name or guid becomes null and other
                // values are trimmed, while a DBNull in either id column makes Convert.ToInt32
                // throw, which is logged and returns false.
                item.name = (row["PXEMENUNAME"] == System.DBNull.Value) ? null : Convert.ToString(row["PXEMENUNAME"]).Trim();
                item.guid = (row["PXEMENUMASCRIPT_GUID"] == System.DBNull.Value) ? null : Convert.ToString(row["PXEMENUMASCRIPT_GUID"]).Trim();
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                return false;
            }

            return true;
        }

        private void ProcessException(Exception e)
        {
            RollingLog.Log(e.ToString());
        }
    
    }
#endregion

}
