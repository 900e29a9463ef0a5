/*
 * Stores a permission number and a right number as a mutable IPermission; the constructor and
 * setters copy any integer unchecked, so negative or unknown IDs pass through unchanged.
 */
using CyviVia.ManagementSuite.UserManagement.Common;

namespace CyviVia.ManagementSuite.UserManagement.Business
{
    public class GenericPermission : IPermission
    {
        int permId;
        int rightId;

        public int PermissionID
        {
            get { return permId; }
            set { permId = value; }
        }

        public int RightID
        {
            get { return rightId; }
            set { rightId = value; }
        }

        public GenericPermission(int permission, int right)
        {
            permId = permission;
            rightId = right;
        }
    }
}
