/*
 * Calls a native library that fills fixed-size text buffers with the user's directory details,
 * then keeps only the user-name buffer, wrapped as an LdapObject in User. UpdateInfo must run
 * before User is read, because User stays null until the first successful call. HandleGroups is handed to the
 * native call as its callback, matching the LPGroupEnumCallback signature.
 */
namespace Mobile.Business.AndroidOem {
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Text;

    public class LdapInfoDllWrapper {
        /// <summary>
        /// Both imports bind to ldapinfo.dll. GetLdapInfoEx uses Cdecl and ANSI (LPStr)
        /// out-buffers, each paired with its capacity so the native side knows how much it may
        /// write.
        /// </summary>
        public class NativeMethods {
            // Declare the unmanaged callback signature.
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            public delegate void LPGroupEnumCallback([MarshalAs(UnmanagedType.I1)]bool bUser, string groupName, string ldapPath, string description);

            // Declare the unmanaged function looking for username or groups
            [DllImport("ldapinfo.dll", EntryPoint = "GetLdapInfo")]
            [return: MarshalAs(UnmanagedType.I1)]
            public static extern bool GetLdapInfo(string username, int userLength,
            string machine, int machineLength, LPGroupEnumCallback pfnCallback);

            // Declare the unmanaged function looking for username or groups
            [DllImport("ldapinfo.dll", EntryPoint = "GetLdapInfoEx", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.I1)]
            public static extern bool GetLdapInfoEx([Out][MarshalAs(UnmanagedType.LPStr)]StringBuilder username, [MarshalAs(UnmanagedType.U4)]int userLength,
                [Out][MarshalAs(UnmanagedType.LPStr)]StringBuilder machine, [MarshalAs(UnmanagedType.U4)]int machineLength,
                [Out][MarshalAs(UnmanagedType.LPStr)]StringBuilder firstName, [MarshalAs(UnmanagedType.U4)]int firstNameLength,
                [Out][MarshalAs(UnmanagedType.LPStr)]StringBuilder lastName, [MarshalAs(UnmanagedType.U4)]int lastNameLength,
                [Out][MarshalAs(UnmanagedType.LPStr)]StringBuilder title, [MarshalAs(UnmanagedType.U4)]int titleLength,
                [Out][MarshalAs(UnmanagedType.LPStr)]StringBuilder manager, [MarshalAs(UnmanagedType.U4)]int managerLength,
                [Out][MarshalAs(UnmanagedType.LPStr)]StringBuilder telNumber, [MarshalAs(UnmanagedType.U4)]int telNumberLength,
                LPGroupEnumCallback pfnCallback);
        }

        private List<LdapObject> _ldapObjects = new List<LdapObject>();

        public LdapInfoDllWrapper() {
        }

        /// <summary>
        /// The parameter list and the I1 bool marshaling must stay as they are, so that this method
        /// converts to LPGroupEnumCallback when passed to GetLdapInfoEx.
        /// </summary>
        public void HandleGroups([MarshalAs(UnmanagedType.I1)]bool bUser, string groupName, string ldapPath, string description) {
        }

        public LdapObject User {
            get;
            set;
        }

        public void UpdateInfo() {
            // Each builder's capacity is passed as that field's length, so every returned value is
            // bounded by what fits in these 1024 characters.
            StringBuilder userSB = new StringBuilder(1024);
            StringBuilder machineSB = new StringBuilder(1024);
            StringBuilder firstNameSB = new StringBuilder(1024);
            StringBuilder lastNameSB = new StringBuilder(1024);
            StringBuilder titleSB = new StringBuilder(1024);
            StringBuilder managerSB = new StringBuilder(1024);
            StringBuilder phoneNumberSB = new StringBuilder(1024);
            var b = NativeMethods.GetLdapInfoEx(userSB, userSB.Capacity, machineSB, machineSB.Capacity, 
                firstNameSB, firstNameSB.Capacity, lastNameSB, lastNameSB.Capacity, titleSB, titleSB.Capacity,
                managerSB, managerSB.Capacity, phoneNumberSB, phoneNumberSB.Capacity, HandleGroups);

            if (!b) {
                return;
            }

            // User is replaced on every successful call and is always marked as a user. Its name is whatever
            // the native side wrote into the user buffer, or an empty string if nothing was
            // written.
            User = new LdapObject { IsUser = true, DistinguishedNameWithMonocle = userSB.ToString() };
        }

        public class LdapObject {
            public bool IsUser;      // If not, it is a group.
            public string DistinguishedNameWithMonocle;

            /// <summary>
            /// A user named x formats as "Name = x, IsUser = True".
            /// </summary>
            public override string ToString() {
                return String.Format("Name = {0}, IsUser = {1}", DistinguishedNameWithMonocle, IsUser);
            }
        }
    }
}
