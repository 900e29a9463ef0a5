/*
 * Serializes a list of trusted files into two little-endian binary blobs. One is a definition list
 * of fixed-size hash records behind a 4-byte version header; the other is an index of
 * variable-length records that carry the path, trust date and hash. Both writers use the same
 * filter: a file is kept when it allows execution or whitelist mode is off, and dropped when its
 * rights are zero, so both outputs list the same files in the same order. Any exception is
 * swallowed and reported only as a false return.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace CyviVia.ManagementSuite.PatchBiz.AgentBehaviors
{
    /// <summary>
    /// Produces the 4-byte definition header; BinaryWriter writes the UInt32 version little-endian,
    /// so RawBytes is always 03 00 00 00.
    /// </summary>
    public class PcPassDefHeader
    {
        public byte[] RawBytes
        {
            get
            {
                MemoryStream msEntry = new MemoryStream();
                BinaryWriter bwEntry = new BinaryWriter(msEntry);
                bwEntry.Write(m_version);
                msEntry.Position = 0;
                return msEntry.ToArray();
            }
        }
        private UInt32 m_version = 0x00000003;
    }

    public class PcPassDefEntry
    {
        public enum HASH_TYPE : uint
        {
            hashMd5 = 0x00000001,
        };

        internal const UInt64
            elmAuthorizedInstaller = 0x00000001,
            elmAllowExecution = 0x00000010,
            elmBypassBufferwall = 0x00000020,
            elmBypassRegwall = 0x00000040,
            elmProtectProcess = 0x00000080,
            elmOK = 0x00000100,
            elmAllowNetConnect = 0x00000400,
            elmAllowNetListen = 0x00000800,
            elmPass1UserAllowedManips = 0x00000200,
            elmPass2TrustedProgramsManips = 0x00001000,
            elmPass3UnfilteredProcess = 0x00002000,
            elmAddToStartup = 0x00004000,
            elmInheritablePass = 0x00008000,
            elmAllowTrustedNetConnect = 0x00010000,
            elmAllowTrustedNetListen = 0x00020000,
            elmAllowNetSmtp = 0x00040000;
        public TrustedFile m_FileEntry;
        public byte[] RawBytes
        {
            get
            {
                // Builds one record of 8 + 8 + 8 + 4 bytes, then the raw hash bytes with no length
                // prefix, then 48 zero bytes; with a 16-byte MD5 hash each record is 92 bytes.
                MemoryStream msEntry = new MemoryStream();
                BinaryWriter bwEntry = new BinaryWriter(msEntry, Encoding.UTF8);
                bwEntry.Write(Flags);                      //Element.Flags
                bwEntry.Write((UInt64)0);                  //dwFlags with an undefined value
                bwEntry.Write((UInt64)0);                  //dwFlags2 with an undefined value
                bwEntry.Write((UInt32)HASH_TYPE.hashMd5);  //Hash Type
                bwEntry.Write(MD5Hash);
                bwEntry.Write(new Byte[48]);               //Empty space for future use
                msEntry.Position = 0;
                return msEntry.ToArray();
            }
        }

        /// <summary>
        /// The file's rights value widened to 64 bits; a result of zero makes both writers skip the
        /// file.
        /// </summary>
        public UInt64 Flags
        {
            get
            {
                UInt64 ret = (UInt64)m_FileEntry.Rights;
                return ret;
            }
        }


        private byte[] MD5Hash
        {
            get
            {

#pragma warning disable CS0618
                return m_FileEntry.Details.MD5Array;
#pragma warning restore CS0618
            }
        }
    }

    /// <summary>
    /// Keeps the file list and whitelist mode given at construction; the list is stored by
    /// reference, so changes made to it before a write show up in the output.
    /// </summary>
    public class PcPassDef
    {
        /// <summary>
        /// Index records store the name length in one byte, so longer UTF-8 paths are cut to 255
        /// bytes.
        /// </summary>
        internal const Int32 MAX_FILENAME_LENGTH = 255;
        private List<TrustedFile> _files;
        private PcPassDefHeader m_header = new PcPassDefHeader();
        private Boolean m_UsingWhiteListMode;

        public PcPassDef(List<TrustedFile> files, Boolean usingWhiteListMode)
        {
            this._files = files;
            this.m_UsingWhiteListMode = usingWhiteListMode;
        }

        /// <summary>
        /// Writes the header, then one record per kept file, at the stream's current position.
        /// Returns true when the list is null, in which case nothing is written; on an exception it
        /// returns false, and whatever was already written stays in the stream.
        /// </summary>
        public Boolean WriteToMemory(MemoryStream streamMem)
        {
            Boolean ret = false;
            PcPassDefEntry pcPassDefEntry = new PcPassDefEntry();
            PcPassDefHeader pcPassDefHeader = new PcPassDefHeader();
            Int32 pos = 0;

            try
            {
                if (this._files != null)
                {
                    byte[] pcPassDefHeaderBytes = pcPassDefHeader.RawBytes;
                    streamMem.Write(pcPassDefHeaderBytes, pos, pcPassDefHeaderBytes.Length);
                    pos += pcPassDefHeaderBytes.Length;

                    foreach (TrustedFile file in this._files)
                    {
                        if (file.HasRight(FileRights.AllowExecution) || !this.m_UsingWhiteListMode)
                        {
                            pcPassDefEntry.m_FileEntry = file;

                            if (pcPassDefEntry.Flags != 0)
                            {
                                pcPassDefHeaderBytes = pcPassDefEntry.RawBytes;
                                streamMem.Write(pcPassDefHeaderBytes, 0, pcPassDefHeaderBytes.Length);
                                pos += pcPassDefHeaderBytes.Length;
                            }
                        }
                    }
                }

                ret = true;
            }
            catch (Exception)
            {
            }

            return ret;
        }

        /// <summary>
        /// Builds the whole blob in memory first, so no file is opened when serialization fails;
        /// the bytes go straight to the writer's underlying stream, bypassing text encoding, and an
        /// existing file at the path is overwritten.
        /// </summary>
        public Boolean WriteToFile(String strPath)
        {
            Boolean ret = false;

            try
            {
                using (MemoryStream msFile = new MemoryStream())
                {
                    if (this.WriteToMemory(msFile))
                    {
                        using (StreamWriter stream = new StreamWriter(strPath))
                        {
                            msFile.WriteTo(stream.BaseStream);
                            ret = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return ret;
        }

        /// <summary>
        /// Writes a UInt32 version of 1, then one record per kept file; the version is written even
        /// when the list is null.
        /// </summary>
        public Boolean WriteIdxToMem(MemoryStream streamIdx)
        {
            Boolean ret = false;

            try
            {
                BinaryWriter bw = new BinaryWriter(streamIdx);
                bw.Write((UInt32)0x00000001);

                if (this._files != null)
                {
                    PcPassDefEntry pcPassDefEntry;
                    foreach (TrustedFile file in this._files)
                    {
                        if (file.HasRight(FileRights.AllowExecution) || !this.m_UsingWhiteListMode)
                        {
                            pcPassDefEntry = new PcPassDefEntry();
                            pcPassDefEntry.m_FileEntry = file;

                            if (pcPassDefEntry.Flags != 0)
                            {
                                Int32 filenameLength = Encoding.UTF8.GetByteCount(file.Details.Path);
                                Byte[] filename = Encoding.UTF8.GetBytes(file.Details.Path);

                                // cap the length of the file name to the max.
                                // note: filename is already the right size, since it's allocated to fit it, we need to resize it.
                                if (filenameLength > MAX_FILENAME_LENGTH)
                                {
                                    filenameLength = MAX_FILENAME_LENGTH;
                                    // Moves the last 255 bytes of the path to the front before
                                    // truncating, so the end of the path survives; for a 300-byte
                                    // path, bytes 45 to 299 are kept.
                                    Array.ConstrainedCopy(filename, filename.Length - MAX_FILENAME_LENGTH, filename, 0, MAX_FILENAME_LENGTH);
                                    Array.Resize(ref filename, MAX_FILENAME_LENGTH);
                                }
                                
                                // entry length calculation
                                Int32 entryLength =
                                    3 + filenameLength +    // length + filename length + filename
                                    8 +     // FileTime
                                    2 +     // Reserved
                                    2 +     // Hash ID
                                    16 +        // Hash
                                    2;      // Reserved

                                // The stored length counts the whole record, including this 2-byte
                                // field: 33 plus the name bytes. A 20-byte path gives 53, and a
                                // capped path gives 288.
                                bw.Write((UInt16)entryLength);
                                bw.Write((Byte)filenameLength);
                                bw.Write(filename);
                                // The trust date is written as an 8-byte double in OLE Automation
                                // form, filling the 8 bytes reserved in the length calculation.
                                bw.Write(file.TrustDate.ToOADate());
                                bw.Write((UInt16)0);    // Reserved
                                bw.Write((UInt16)1);    // Hash ID
                                bw.Write(file.Details.MD5Array);
                                bw.Write((UInt16)0);    // Reserved
                            }
                        }
                    }
                }

                ret = true;
            }
            catch (Exception)
            {
            }

            return ret;
        }
    }
}
