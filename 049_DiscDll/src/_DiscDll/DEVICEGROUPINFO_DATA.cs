/*
 * Holds one device group record: an id, a mask and three strings, with the name marked for
 * marshalling as a BSTR. RemoveMoreLong lets the caller cut those strings to a fixed length before
 * use.
 */
using System;
using System.Runtime.InteropServices;

namespace _DiscDll
{
	/// <summary>
	/// Data of a device group.
	/// </summary>
	public class DEVICEGROUPINFO_DATA
	{
        private const int GROUPNAMELEN = 255;
        private const int GROUPIDLEN = 255;
        private const int COMMENTLEN = 255;

        public int id;
        public int mask;

        [MarshalAs(UnmanagedType.BStr)]
	    public String szGROUPNAME;
        public string szGROUPID;
        public string szCOMMENT;
        /// <summary>
        /// Cuts each non-null string to at most 255 characters: a 300-character comment keeps its
        /// first 255, while shorter and null values are left as they are.
        /// </summary>
        public void RemoveMoreLong()
        {
            if (szGROUPNAME != null && szGROUPNAME.Length > GROUPNAMELEN)
            {
                szGROUPNAME = szGROUPNAME.Substring(0, GROUPNAMELEN);
            }
            if (szGROUPID != null && szGROUPID.Length > GROUPIDLEN)
            {
                szGROUPID = szGROUPID.Substring(0, GROUPIDLEN);
            }
            if (szCOMMENT != null && szCOMMENT.Length > COMMENTLEN)
            {
                szCOMMENT = szCOMMENT.Substring(0, COMMENTLEN);
            }
        }
	}
}
