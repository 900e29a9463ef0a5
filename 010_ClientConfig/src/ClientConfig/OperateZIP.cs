/*
 * Passes lists of file names to native functions in operatezip.dll that add files to Mac OS X
 * client packages. Each wrapper packs its ArrayList into one byte buffer of zero-terminated
 * strings with an extra zero at the end, and passes the buffer's length with it. A native result
 * above 0 becomes true. Exceptions, such as a failure to load the DLL, are caught and reported as
 * false.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using CyviVia.ManagementSuite.Diagnostics;

namespace ClientConfig
{
	public class OperateZIP
	{

        [DllImport("operatezip.dll", SetLastError=false,CallingConvention = CallingConvention.StdCall)]
        private static extern uint AddFilesToMacOSXClientPackageEx2(byte[]bySourceFileList, int nSourceFileListLength, byte[] byZipFileNameList, int nZipFileNameListLength, [MarshalAs(UnmanagedType.LPStr)]string lpLDLOGONPath);

        [DllImport("operatezip.dll", SetLastError=false,CallingConvention = CallingConvention.StdCall)]
        private static extern uint AddFilesToMacOSXClientPackageEx(byte[] bySourceFileList, int nSourceFileListLength, [MarshalAs(UnmanagedType.LPStr)]string lpLDLOGONPath);

        public OperateZIP()
        {

        }


        /// <summary>
        /// Both lists are packed the same way and passed with their own lengths. A failure here is
        /// logged by method name, while csAddFilesToMacOSXClientPackageEx logs nothing.
        /// </summary>
        public bool csAddFilesToMacOSXClientPackageEx2(ArrayList ayFiles, ArrayList zipFileNames, string ldLogonPath)
        {
            bool fSuccess = false;

            try
            {
                byte[] bySourceFileList = GetByteArrayFromNameValueList(ayFiles);
                int nSourceFileListLength = bySourceFileList.Length;

                byte[] byZipFileNameList = GetByteArrayFromNameValueList(zipFileNames);
                int nZipFileNameListLength = byZipFileNameList.Length;

                uint nRet = AddFilesToMacOSXClientPackageEx2(bySourceFileList, nSourceFileListLength, byZipFileNameList, nZipFileNameListLength, ldLogonPath);

                if (nRet > 0)
                {
                    fSuccess = true;
                }
            }
            catch (Exception)
            {
                RollingLog.Log("csAddFilesToMacOSXClientPackageEx2 failed");
            }


            return fSuccess;
        }

        public bool csAddFilesToMacOSXClientPackageEx(ArrayList ayList, string lpLDLOGONPath)
        {
            bool fSuccess  = false;

            try
            {
                byte[] byList = GetByteArrayFromNameValueList(ayList);
                int LENList = byList.Length;

                uint nRet = AddFilesToMacOSXClientPackageEx(byList, LENList, lpLDLOGONPath);

                if (nRet > 0)
                {
                    fSuccess = true;
                }
            }
            catch 
            {
            }

           
            return fSuccess;
        }


        /// <summary>
        /// Builds the buffer in the system default ANSI code page: each entry's bytes, then a 0,
        /// and one more 0 at the end. For ab and c, this sizes (2+1)+(1+1)+1 = 6 bytes and fills
        /// them as a b 0 c 0 0. An empty list gives a single 0 byte. The sizing pass and the copy
        /// pass must use the same encoding, or the copy overruns the array.
        /// </summary>
        private byte[]  GetByteArrayFromNameValueList(ArrayList ayList)
        {
            //Get the total length of string array
            int len = GetStringArrayListByteLength(ayList) + 1;

            byte[] bytes =new byte[len];

            //create bytes array from string array.
            int iCurPos = 0;
			
            for(int i = 0; i < ayList.Count; i++)
            {
                // A null entry throws here, and the calling wrapper turns that into false.
                string val = ayList[i].ToString();
                System.Text.Encoding asiiEncoder = System.Text.Encoding.Default;
                byte[] byVal;
                byVal = asiiEncoder.GetBytes(val);
                byVal.CopyTo(bytes, iCurPos);

                iCurPos += byVal.Length;						

                bytes[iCurPos] = 0;
                iCurPos++;
            }
            bytes[iCurPos] = 0;

            return bytes;
        }



        /// <summary>
        /// Counts one string's encoded bytes plus its terminating 0.
        /// </summary>
        int GetStringArrayListByteLength(string str)
        {		
            System.Text.Encoding asiiEncoder = System.Text.Encoding.Default;
            byte[] byNameBuffer = asiiEncoder.GetBytes(str);

            return byNameBuffer.Length + 1;

        }

        int GetStringArrayListByteLength(ArrayList ayList)
        {
            int iLen = 0;
            for(int i = 0; i < ayList.Count; i++)
            {		 
                string val = ayList[i].ToString();				
                iLen += GetStringArrayListByteLength(ayList[i].ToString());
            }
			
            return iLen;
        }



    }
}
