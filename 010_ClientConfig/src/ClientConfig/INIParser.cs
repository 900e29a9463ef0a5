/*
 * Reads and writes one INI file section through the Windows profile functions in kernel32. Every
 * call uses the file and section set by the constructor or the two properties, so these must be
 * set first. Reads first probe for a large enough buffer with csGetBufferLength, growing it in
 * 512-byte steps up to 10240, and then read again into a buffer of that size. Multi-string results
 * are split by GetStringArrayFromBuf. Sections are written from a NameValueCollection packed as
 * zero-terminated name=value strings, followed by a final zero.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Specialized;
using System.Text;

namespace ClientConfig
{
	public class INIParser
	{
        private string iniFileName;
        private string sectionName;
        #region SectionMethods

        static int MAX_BUFFER_LENGTH = 10240;
        static int STEP_INCREASE_LENGTH = 512;

        /// <summary>
        /// Declarations without a CharSet marshal strings as ANSI, so the byte buffers they fill
        /// are decoded with Encoding.Default.
        /// </summary>
        [DllImport("kernel32.dll",SetLastError=true,CallingConvention = CallingConvention.StdCall)]
        private static extern bool WritePrivateProfileString(string lpApplicationName, string lpKeyName, string lpString, string lpFileName);

		[DllImport("kernel32.dll",SetLastError=true,CallingConvention = CallingConvention.StdCall)]
		private static extern uint GetPrivateProfileString(string lpApplicationName, string lpKeyName, byte[] lpDefault, byte[] buffer, int nSize, string lpFileName);

        /// <summary>
        /// Declared with CharSet.Unicode, so its buffer holds UTF-16 text, and its size and result
        /// are counted in characters.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        private static extern uint GetPrivateProfileStringW(string lpApplicationName, string lpKeyName, byte[] lpDefault, byte[] buffer, int nSize, string lpFileName);

        [DllImport("kernel32.dll")]
        private static extern uint GetPrivateProfileSectionNames(byte[] buffer,
            int nSize,
            string lpFileName);

        [DllImport("kernel32.dll")]
        private static extern uint GetPrivateProfileSection(string lpApplicationName,
            byte[] lpszReturnBuffer,
            int nSize,
            string lpFileName);

        [DllImport("kernel32.dll",SetLastError=true)]
        private static extern bool WritePrivateProfileSection(string lpAppName,
            byte[] lpszReturnBuffer,string lpFileName);

        #endregion

        #region Constructor and Destructor
        public INIParser(string siniFileName,string ssectionName)
        {
            iniFileName = siniFileName;
            sectionName = ssectionName;
        }

        #endregion

        #region Overloaded Constructor
        public INIParser()
        {
        }
        #endregion

        #region Public Properties

        public string INIFileName
        {
          get { return iniFileName; } 
          set { iniFileName = value; }
        }

        public string SectionName
        {
          get { return sectionName; } 
          set { sectionName = value; }
        }
        #endregion

        #region Public Functions

        /// <summary>
        /// Passing null as the value makes WritePrivateProfileString remove the key;
        /// csDeletePrivateProfileKey does the same.
        /// </summary>
        public bool csDeletePrivateProfileString(string lpKeyName)
        {
            return WritePrivateProfileString(this.sectionName,lpKeyName,null, this.iniFileName);
        }

        public virtual bool csWritePrivateProfileString(string lpKeyName, string lpString)
        {
            return WritePrivateProfileString(this.sectionName, lpKeyName, lpString, this.iniFileName);
        }

        /// <summary>
        /// The new key is partialKey, then C, then the highest number ending a key after a C in the
        /// section plus one: with (WINNT)C1 and (WINNT)C3 and File, it writes FileC4. The numbers
        /// of every key in the section count, not only of those starting with partialKey.
        /// </summary>
        public virtual bool csWritePrivateProfileStringWithMaxKey(string partialKey, string lpString)
        {
            //Read data get the max key number
            ArrayList data = this.csGetPrivateProfileSection();
            int maxKey = 0;
            foreach (string entry in data)
            {
                string key = entry.Split('=')[0];
                int number;
                if (int.TryParse(key.Substring(key.LastIndexOf('C') + 1), out number) && number > maxKey)
                    maxKey = number;
            }
            string lpKeyName = partialKey + "C" + (maxKey+1);
            return WritePrivateProfileString(this.sectionName, lpKeyName, lpString, this.iniFileName);
        }

        public bool csDeletePrivateProfileKey(string sKeyName)
        {
            return WritePrivateProfileString(this.sectionName,sKeyName,null, this.iniFileName);
        }

		/// <summary>
		/// Sizes the buffer with a probe read, reads the value again, and decodes only the returned
		/// byte count, which excludes the terminator. A value longer than the 10240-byte cap comes
		/// back cut short.
		/// </summary>
		public virtual string csGetPrivateProfileString(string sKeyName)
		{
			int iBufferLength = (int)this.csGetBufferLength(sKeyName, 2);
			StringBuilder RetVal = new StringBuilder(iBufferLength);
			byte[] defaultBuffer = new byte[iBufferLength]; 
			byte[] buffer = new byte[iBufferLength]; 
			// Get ini contents into buffer
			iBufferLength = (int)GetPrivateProfileString(this.sectionName,sKeyName,defaultBuffer,buffer, buffer.Length, this.iniFileName);

            System.Text.Encoding asiiEncoder = System.Text.Encoding.Default;
			char[] charBuffer = asiiEncoder.GetChars(buffer, 0, iBufferLength);
			string val = "";
			RetVal.Append(charBuffer);
            val = val + RetVal;
			return val;  
		}

        public virtual string csGetPrivateProfileStringW(string sKeyName)
        {
            int iBufferLength = (int)this.csGetBufferLength(sKeyName, 2);
            StringBuilder RetVal = new StringBuilder(iBufferLength);
            byte[] defaultBuffer = new byte[iBufferLength];
            byte[] buffer = new byte[iBufferLength * 2];
            // Get ini contents into buffer
            iBufferLength = (int)GetPrivateProfileStringW(this.sectionName, sKeyName, defaultBuffer, buffer, buffer.Length / 2, this.iniFileName) * 2;

            System.Text.Encoding unicodeEncoder = System.Text.Encoding.Unicode;
            char[] charBuffer = unicodeEncoder.GetChars(buffer, 0, iBufferLength);
            string val = "";
            RetVal.Append(charBuffer);
            val = val + RetVal;
            return val;
        }

        /// <summary>
        /// Splits a buffer of zero-terminated strings into a list. A string ends where the next
        /// byte is 0: the bytes up to and including the current one are decoded, the terminator is
        /// skipped, and the next string starts after it. For a b 0 c 0 with dataLen 5, it yields ab
        /// and c. On the last step it reads arrayKeyvalue[dataLen], which the list's closing zero
        /// supplies.
        /// </summary>
        private ArrayList GetStringArrayFromBuf(byte[] arrayKeyvalue,int dataLen)
        {
            ArrayList ret = new ArrayList();
            string val = "";
            int iCurPos = 0;
            for(int i =0;i<dataLen;i++)
            {
                if(arrayKeyvalue[i+1] == 0)					
                {
                    System.Text.Encoding asiiEncoder = System.Text.Encoding.Default;
                    char[] charBuffer = asiiEncoder.GetChars(arrayKeyvalue, iCurPos, i+1-iCurPos);
                    System.Text.StringBuilder RetVal = new StringBuilder();
                    RetVal.Append(charBuffer);
                    val = "";
                    val = val + RetVal;
                    ret.Add(val);

                    i++;
                    iCurPos = i+1;
                }
            }
            return ret;
        }


        /// <summary>
        /// Returns every section name in the file, using a buffer sized by csGetBufferLength mode
        /// 0.
        /// </summary>
        public ArrayList csGetPrivateProfileSectionNames()
        {
            uint maxXchg = this.csGetBufferLength(0);
            byte[]arrayReserved = new byte[maxXchg];
            
            uint dataLen = GetPrivateProfileSectionNames(arrayReserved, arrayReserved.Length, this.iniFileName);

            return GetStringArrayFromBuf(arrayReserved,(int)dataLen);
            
        }

        /// <summary>
        /// Returns the section's entries as name=value strings, in the form the Windows call writes
        /// them.
        /// </summary>
        public ArrayList csGetPrivateProfileSection()
        {
            uint maxXchg = this.csGetBufferLength(1);
            byte[] arrayReserved = new byte[maxXchg];

            uint dataLen = GetPrivateProfileSection(this.sectionName,arrayReserved, arrayReserved.Length,this.iniFileName);

            return GetStringArrayFromBuf(arrayReserved,(int)dataLen);
        }

        /// <summary>
        /// WritePrivateProfileSection replaces every key in the section with the given pairs, so
        /// keys absent from namevalueList are removed.
        /// </summary>
        public bool csWritePrivateProfileSection(NameValueCollection namevalueList)
        {
            return WritePrivateProfileSection(this.sectionName, this.GetByteArrayFromNameValueList(namevalueList), this.iniFileName);
        }

        /// <summary>
        /// For a=1 and bc=2, the size is (1+1+2)+(2+1+2)+1 = 10 bytes: a = 1 0 b c = 2 0 0. For a
        /// key holding several values, the indexer returns them joined by commas. A null name or
        /// value makes GetBytes throw.
        /// </summary>
        private byte[]  GetByteArrayFromNameValueList(NameValueCollection namevalueList)
        {          
            //Get the total length of string array
            int len = GetNameValueByteLength(namevalueList) + 1;

            byte[] bytes =new byte[len];

            //create bytes array from string array.
            int iCurPos = 0;
			
            for(int i = 0; i < namevalueList.Count; i++)
            {
                string name = namevalueList.GetKey( i );
                string val = namevalueList[i];

                System.Text.Encoding asiiEncoder = System.Text.Encoding.Default;
                byte[] byNameBuffer = asiiEncoder.GetBytes(name);
                byte[] byValBuffer =  asiiEncoder.GetBytes(val);

                byNameBuffer.CopyTo(bytes, iCurPos);

                iCurPos += byNameBuffer.Length;						

                bytes[iCurPos] = Convert.ToByte( '=' );

                iCurPos++;

                byValBuffer.CopyTo(bytes, iCurPos);
                iCurPos += byValBuffer.Length;						
                bytes[iCurPos] = 0;
                iCurPos++;
            }
            bytes[iCurPos] = 0;

            return bytes;
        }

        int GetNameValueByteLength(string name,string valuex)
        {
            int iNameLen =0;
            int iValLen = 0;
            System.Text.Encoding asiiEncoder = System.Text.Encoding.Default;
            byte[] byNameBuffer = asiiEncoder.GetBytes(name);
            byte[] byValBuffer =  asiiEncoder.GetBytes(valuex);
            iNameLen = byNameBuffer.Length;
            iValLen = byValBuffer.Length;
            // 1 for bytes + nullbyte
            // 1 for equal sign
            return iNameLen + iValLen + 2;

        }

        int GetNameValueByteLength(NameValueCollection namevalueList)
        {
            int iLen = 0;
            for(int i =0;i<namevalueList.Count;i++)
            {
                string name = namevalueList.GetKey( i );
                string val = namevalueList[i];
                iLen+=this.GetNameValueByteLength(name,val);
            }
                
            return iLen;
            	
        }


        #endregion

        #region Private Methods

        /// <summary>
        /// Probes value sizes for the string reads, trying 512, 1024 and so on until the value
        /// fits. A value is known to fit when the read length plus 1 is below the buffer size,
        /// because a cut-off value returns the size minus 1. A 600-character value returns 511 from
        /// 512 bytes, then 600 from 1024, so 1024 is returned. Growth stops at 10240 even if the
        /// value is longer, and any nFunc other than 2 returns 512 at once.
        /// </summary>
        private uint csGetBufferLength(string sKeyName, int nFunc)
        {
            int mult = 0;
            uint retlen = 0;
            uint lenRead = 0;
            uint initsize=(uint)INIParser.STEP_INCREASE_LENGTH;
            while(true)
            {
                retlen=(uint)(initsize*(mult+1));
                byte[] arrayReserved = new byte[retlen];
                byte[] defaultArray = new byte[retlen];
                if(nFunc==2)
                {
                    lenRead=GetPrivateProfileString(this.sectionName,sKeyName,defaultArray,arrayReserved, defaultArray.Length, this.iniFileName);
                    if (lenRead + 1 < retlen)
                    {
                        return retlen;
                    }
                    else if(retlen>=(uint)INIParser.MAX_BUFFER_LENGTH)
                    {
                        return retlen;
                    }
                    else
                    {
                        mult ++;
                        continue;
                    }
                }
                break;
            }
            return retlen;
        }

        /// <summary>
        /// Uses the same growth for multi-string reads: mode 1 for the section and mode 0 for
        /// section names. A truncated multi-string read returns the size minus 2, hence the plus-2
        /// test. An unknown mode leaves lenRead at 0, so 512 is returned.
        /// </summary>
        private uint csGetBufferLength(int nFunc)
        {
            int mult = 0;
            uint retlen = 0;
            uint lenRead = 0;
            uint initsize=(uint)INIParser.STEP_INCREASE_LENGTH;
            while(true)
            {
                retlen=(uint)(initsize*(mult+1));
                byte[] arrayReserved = new byte[retlen];
                switch(nFunc)
                {
                    case 1:
                        lenRead = GetPrivateProfileSection(this.sectionName, arrayReserved, arrayReserved.Length, this.iniFileName);
                        break;
                    case 0:
                        lenRead = GetPrivateProfileSectionNames(arrayReserved, arrayReserved.Length, this.iniFileName);
                        break;
                    default:
                        break;
                }
                if (lenRead + 2 < retlen)
                {
                    return retlen;
                }
                else if(retlen>=(uint)INIParser.MAX_BUFFER_LENGTH)
                {
                    return retlen;
                }
                else
                {
                    mult ++;
                }
            }
        }
        #endregion
    }
}
