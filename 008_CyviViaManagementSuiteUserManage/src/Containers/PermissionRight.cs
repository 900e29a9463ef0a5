/*
 * Typed record for a row that links a permission to an LDRight by their keys; PopulateFromRow
 * fills its three integer properties from the row, and Equals treats two records as equal only
 * when all three match.
 */
using System;

namespace CyviVia.ManagementSuite.UserManagement.Common.Containers
{
    [Serializable]
    public class PermissionRight : Container
    {
        private int _permissionIdn;

        private int _ldrightIdn;

        public int PermissionIdn
        {
            get
            {
                return _permissionIdn;
            }
            set
            {
                _permissionIdn = value;
            }
        }

        public int LDRightIdn
        {
            get
            {
                return _ldrightIdn;
            }
            set
            {
                _ldrightIdn = value;
            }
        }

        public override int GetHashCode()
        {
            return Idn.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            PermissionRight theCast = obj as PermissionRight;
            if (theCast == null)
            {
                return false;
            }

            if ((Idn == theCast.Idn) && (_permissionIdn == theCast._permissionIdn) && (_ldrightIdn == theCast._ldrightIdn))
            {
                return true;
            }

            return false;
        }

        public override T PopulateFromRow<T>(System.Data.DataRow row)
        {
            if (row != null)
            {
                // For reference types default(T) is null, so a new T is always created; values are
                // then written by property name, so T must expose properties with exactly these
                // names.
                T ph = default(T);
                if (ph == null)
                {
                    ph = new T();
                }

                // If any of these columns is empty or non-numeric, GetIntFromRow throws, and no
                // record is returned for that row.
                ph.SetPropertyValue<int>("Idn", Utils.GetIntFromRow(row, "PERMISSIONRIGHT_IDN"));
                ph.SetPropertyValue<int>("PermissionIdn", Utils.GetIntFromRow(row, "PERMISSION_IDN"));
                ph.SetPropertyValue<int>("LDRightIdn", Utils.GetIntFromRow(row, "LDRIGHT_IDN"));

                return ph; ;
            }

            return default(T);
        }
    }
}
