/*
 * Puts the database ids of selected UnmanagedDevice items on the Windows clipboard and checks
 * whether they are there. AddItems ignores empty selections and stores an ArrayList of ids under
 * the managed format, which is the format IsDataPresent looks for. AddItemsOld instead packs the
 * ids as raw bytes into a MemoryStream under the unmanaged format.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Runtime.InteropServices;
using System.IO;

namespace _DiscDll
{
    public class UnmanagedDeviceClipboard
    {
        public const string unmanagedClipFormat = "UNMANAGED_NODES";
        public const string managedClipFormat = "UNMANAGED_NODES2";

        public static bool IsDataPresent()
        {
            IDataObject dataObject = Clipboard.GetDataObject();
            return dataObject.GetDataPresent(managedClipFormat);
        }

        public int AddItemsOld(IList selectedItems)
        {
            // The slot size comes from the first item, so the buffer gets one fixed-size slot per
            // item. For example, three int ids of 4 bytes each give a 12-byte buffer.
            int dbIdSize = Marshal.SizeOf(((UnmanagedDevice)selectedItems[0]).DbId);
            byte[] buffer = new byte[dbIdSize * selectedItems.Count];

            int bufferOffset = 0;

            foreach (UnmanagedDevice unmanagedDevice in selectedItems)
            {
                //Copy the dbID into the buffer
                GetBytes(unmanagedDevice.DbId).CopyTo(buffer, bufferOffset);

                //Increase the offset so we write to a different part of the buffer for each row
                bufferOffset += dbIdSize;
            }

            DataObject dataObject = new DataObject();
            dataObject.SetData(unmanagedClipFormat, false, new MemoryStream(buffer));
            Clipboard.SetDataObject(dataObject, false);

            // The final offset divided by the slot size is the number of ids written, which equals
            // the item count.
            return bufferOffset / dbIdSize;
        }

        public int AddItemsNew(IList selectedItems)
        {
            ArrayList ARL = new ArrayList();
            foreach (UnmanagedDevice unmanagedDevice in selectedItems)
            {
                ARL.Add(unmanagedDevice.DbId);
            }
            DataObject dataObject = new DataObject();
            dataObject.SetData(managedClipFormat, false, ARL);
            Clipboard.SetDataObject(dataObject, false);
            return ARL.Count;
        }

        public int AddItems(IList selectedItems)
        {
            // An empty selection returns 0 and leaves the clipboard unchanged.
            if (selectedItems.Count == 0)
                return 0;
            else
                return AddItemsNew(selectedItems);
        }

        protected byte[] GetBytes(int id)
        {
            int idSize = Marshal.SizeOf(id);
            using (MemoryStream memoryStream = new MemoryStream(idSize))
            {
                using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                {
                    binaryWriter.Write(id);
                    binaryWriter.Flush();

                    // GetBuffer returns the stream's underlying array. Because the stream's
                    // capacity was set to the int size, that array holds exactly the written bytes
                    // in BinaryWriter's little-endian order.
                    return memoryStream.GetBuffer();
                }
            }
        }
    }
}
