/*
 * Exposes inventory schema lookups to COM clients. ClassInterfaceType.None generates no class
 * interface, so callers reach the object only through IInventorySchema. Schema calls go through
 * the shared CyviViaDatabase.Get() instance and its data layer, passing that instance's connection
 * string. The image calls use the shared Inventory.BnfImages.Get() object instead.
 */
using System;
using System.Runtime.InteropServices;

namespace CyviVia.ManagementSuite.Database
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
	[Guid("F84903D4-8253-497a-B3AB-87231965C646")]
	public class InventorySchema : IInventorySchema
	{
		public InventorySchema()
		{
		}

        #region IInventorySchema Members

        public IntPtr GetInventoryImageList()
        {
            // Passes the native handle of the shared image list across COM as an IntPtr; no copy
            // of the images is made here.
            return Inventory.BnfImages.Get().Images.Handle;
        }

        public int GetInventoryImageIndex(string bnf)
        {
            return Inventory.BnfImages.Get().GetImageIndex(bnf);
        }

        /// <summary>
        /// On success the out array is whatever the data layer returns for the class. On any
        /// exception it becomes an empty string array and the method returns false, so a COM caller
        /// never receives null on failure.
        /// </summary>
        public bool GetChildClasses(string className, out Array subClasses)
        {
            try
            {
                subClasses = CyviVia.ManagementSuite.Database.CyviViaDatabase.Get().IDal.OpenComponentSet(
                    CyviVia.ManagementSuite.Database.CyviViaDatabase.Get().ConnectionString, className);
                return true;
            }
            catch (Exception)
            {
                subClasses = new string[0];
                return false;
            }
        }

        /// <summary>
        /// Same pattern as GetChildClasses, applied to the attributes of the class.
        /// </summary>
        public bool GetChildAttributes(string className, out Array attributes)
        {
            try
            {
                attributes = CyviVia.ManagementSuite.Database.CyviViaDatabase.Get().IDal.OpenAttributeSet(
                    CyviVia.ManagementSuite.Database.CyviViaDatabase.Get().ConnectionString, className);
                return true;
            }
            catch (Exception)
            {
                attributes = new string[0];
                return false;
            }
        }

        public string TranslateInternalName(string componentName, string attributeName)
        {
            // An empty attribute name returns the component name; any other attribute name is
            // returned unchanged. A null attributeName throws.
            if (attributeName.Length == 0)
                return componentName;
            return attributeName;
        }

        public bool SetClassAttributeNotifyOnChange(string componentBnf, string attributeBnf, long lNotify)
        {
            // Success means the data layer returned 0. The long notify value is cast to int
            // unchecked, so values outside the int range wrap.
            return ((int)0 == CyviVia.ManagementSuite.Database.CyviViaDatabase.Get().IDal.SetAttributeHistoryOption(
                CyviVia.ManagementSuite.Database.CyviViaDatabase.Get().ConnectionString, componentBnf, attributeBnf, 
               (int)lNotify));
        }

        public long GetBnfIDFromBnf(string componentBnf, string attributeName)
        {
            // Unlike the array lookups, exceptions from the data layer here are not caught and
            // reach the COM caller.
            return CyviVia.ManagementSuite.Database.CyviViaDatabase.Get().IDal.GetBnfIDFromBnf(
                CyviVia.ManagementSuite.Database.CyviViaDatabase.Get().ConnectionString, componentBnf, attributeName);
        }

        #endregion

    }
}
