/*
 * Manages named files in the device's flash through the native handle of the DevDevice given at
 * construction. Most operations are one native call checked with Exception.AssertTrue. Listing is
 * a cursor: Rewind resets it and GetNext returns the next name. Reading and writing go through a
 * size or create step first, then a data transfer of that many bytes.
 */
using System;
using System.Runtime.InteropServices;

namespace Calrefen.Scan
{
    public class FlashFileIndex
    {
        DevDevice _device;

        public FlashFileIndex(DevDevice device)
        {
            _device = device;
        }
        public void CreateFile(string p, int dataSize)
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_FlashFileIndexCreateFile(_device.Handle,p,dataSize));
        }

        public void Rewind()
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_FlashFileIndexRewind(_device.Handle));
        }

        public string GetNext()
        {
            IntPtr name = CalrefenScanNative.Dev_FlashFileIndexGetNext(_device.Handle);
            // Marshal.PtrToStringAnsi returns null for a zero pointer, so a null name can come
            // back from GetNext.
            return Marshal.PtrToStringAnsi(name);
        }

        public bool FileExists(string filename)
        {
            return CalrefenScanNative.Dev_FlashFileIndexFileExists(_device.Handle, filename);
        }

        public byte[] GetFileData(string p)
        {
            int size = 0;
            // The stored size is queried first. The managed array is then passed directly and
            // filled from offset 0 for that many bytes.
            Exception.AssertTrue(CalrefenScanNative.Dev_FlashFileIndexGetFileSize(_device.Handle, p, out size));
            byte[] result = new byte[size];
            Exception.AssertTrue(CalrefenScanNative.Dev_FlashFileIndexGetData(_device.Handle, p, result, 0, size));
            return result;
        }

        public void DeleteFile(string p)
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_FlashFileIndexDeleteFile(_device.Handle, p));
        }

        public void SetFile(string p, byte[] fileData)
        {
            // Creates the file with exactly the data length, then writes the whole array starting
            // at offset 0; if the create step fails, no data is written.
            Exception.AssertTrue(CalrefenScanNative.Dev_FlashFileIndexCreateFile(_device.Handle, p, fileData.Length));
            Exception.AssertTrue(CalrefenScanNative.Dev_FlashFileIndexSetData(_device.Handle, p, fileData,0, fileData.Length));
        }

        public void Format()
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_FlashFileIndexFormat(_device.Handle));
        }
    }
}
