/*
 * Exposes a static C# wrapper over a native BLE library, forwarding scanning, connection, service
 * discovery, notification and characteristic read/write calls to exported C functions and
 * returning their int status codes unchanged. Native events come back through the delegate types
 * declared here, which the Set...Handler methods register with the library. Strings cross the
 * boundary as UTF-16 (LPWStr) together with their length in characters. Read calls the native read
 * twice, first to learn the byte count and then to fill a buffer of that size. A static flag
 * shared by Write and WriteChunk makes Write refuse to run while a chunked transfer is in
 * progress.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;

namespace BLEClient
{
    public class ClientWrapper
    {
        private const string TAG = "BLEClient.ClientWrapper";

        /// <summary>
        /// Each setter hands a managed delegate to the native side, which invokes it later; the
        /// public wrappers below discard the int this returns.
        /// </summary>
        [DllImport(Constants.DLLPath, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _setScanStateChangedHandler(ScanStateChangedHandler cbHandler);

        [DllImport(Constants.DLLPath, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _setScanResultHandler(ScanResultHandler cbHandler);

        [DllImport(Constants.DLLPath, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _setConnectionStateChangedHandler(ConnectionStateChangedHandler cbHandler);

        [DllImport(Constants.DLLPath, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _setServiceDiscoveredHandler(ServiceDiscoveredHandler cbHandler);

        [DllImport(Constants.DLLPath, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _setCharacteristicValueChangedHandler(CharacteristicValueChangedHandler cbHandler);

        [DllImport(Constants.DLLPath, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _setNotificationHandler(NotificationHandler cbHandler);


        [DllImport(Constants.DLLPath, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _open();

        [DllImport(Constants.DLLPath, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _close();

        [DllImport(Constants.DLLPath, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _startScan(bool enableFilter);

        [DllImport(Constants.DLLPath, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _stopScan();

        [DllImport(Constants.DLLPath, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool _isConnected();

        /// <summary>
        /// The address goes as a null-terminated UTF-16 string, and addrLength is its length in
        /// UTF-16 code units, which is what string.Length gives in Connect.
        /// </summary>
        [DllImport(Constants.DLLPath, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _connect([MarshalAs(UnmanagedType.LPWStr)] string addr, int addrLength);

        [DllImport(Constants.DLLPath, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _disconnect();

        [DllImport(Constants.DLLPath, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _discoverServices();

        [DllImport(Constants.DLLPath, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _enableNotification([MarshalAs(UnmanagedType.LPWStr)] string uuid, int uuidLength);

        [DllImport(Constants.DLLPath, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _disableNotification([MarshalAs(UnmanagedType.LPWStr)] string uuid, int uuidLength);

        [DllImport(Constants.DLLPath, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _enableNotification();

        [DllImport(Constants.DLLPath, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _disableNotification();

        /// <summary>
        /// value and valueLength are both by reference, and SizeParamIndex = 3 ties the array's
        /// element count to valueLength; Read calls this first with a null array and a zero length,
        /// then again with an allocated array.
        /// </summary>
        [DllImport(Constants.DLLPath, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _read(
            [MarshalAs(UnmanagedType.LPWStr)] string uuid,
            int uuidLength, 
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] ref byte[] value, 
            ref int valueLength);

        [DllImport(Constants.DLLPath, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _write(
            [MarshalAs(UnmanagedType.LPWStr)] string uuid,
            int uuidLength,
            [MarshalAs(UnmanagedType.LPArray)] byte[] value,
            int valueLength);

        /// <summary>
        /// Sends the whole buffer in one native call and passes cbHandler so the library can report
        /// progress; the filename travels as a wide string with its character count.
        /// </summary>
        [DllImport(Constants.DLLPath, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _writeChunk(
            [MarshalAs(UnmanagedType.LPWStr)] string uuid,
            int uuidLength,
            [MarshalAs(UnmanagedType.LPArray)] byte[] value,
            int valueLength,
            [MarshalAs(UnmanagedType.LPWStr)] string filename,
            int filenameLength,
            DownloadProgressHandler cbHandler);


        /// <summary>
        /// Takes two hex digits per byte at each even index, so "0A1F" becomes {10, 31}; an
        /// odd-length string makes the last Substring throw ArgumentOutOfRangeException, and
        /// non-hex characters make Convert.ToByte throw FormatException.
        /// </summary>
        public static byte[] HexStringToByteArray(String s)
        {
            return Enumerable.Range(0, s.Length)
                     .Where(x => x % 2 == 0)
                     .Select(x => Convert.ToByte(s.Substring(x, 2), 16))
                     .ToArray();
        }

        public void SetScanStateChangedHandler(ScanStateChangedHandler cbHandler)
        {
            ClientWrapper._setScanStateChangedHandler(cbHandler);
        }

        public static void SetScanResultHandler(ScanResultHandler cbHandler)
        {
            ClientWrapper._setScanResultHandler(cbHandler);
        }

        public static void SetConnectionStateChangedHandler(ConnectionStateChangedHandler cbHandler)
        {
            ClientWrapper._setConnectionStateChangedHandler(cbHandler);
        }

        public static void SetServiceDiscoveredHandler(ServiceDiscoveredHandler cbHandler)
        {
            ClientWrapper._setServiceDiscoveredHandler(cbHandler);
        }

        public static void SetCharacteristicValueChangedHandler(CharacteristicValueChangedHandler cbHandler)
        {
            ClientWrapper._setCharacteristicValueChangedHandler(cbHandler);
        }

        public static void SetNotificationHandler(NotificationHandler cbHandler)
        {
            ClientWrapper._setNotificationHandler(cbHandler);
        }




        private static class Constants
        {
            /// <summary>
            /// Every DllImport in this class binds to the native library named by this constant.
            /// </summary>
            public const string DLLPath = "plugin";
        }

        public delegate void ScanStateChangedHandler(int state);

        /// <summary>
        /// Scan results arrive as a wide-string address and name, each with its length, plus the
        /// signal strength in rssi.
        /// </summary>
        public delegate void ScanResultHandler(
            [MarshalAs(UnmanagedType.LPWStr)] string addr, 
            int addrLength,
            [MarshalAs(UnmanagedType.LPWStr)] string name, 
            int nameLength, 
            int rssi);

        public delegate void ConnectionStateChangedHandler(int state);

        public delegate void ServiceDiscoveredHandler(
            int type, 
            [MarshalAs(UnmanagedType.LPWStr)] string uuid, 
            int uuidLength);

        public delegate void CharacteristicValueChangedHandler(
            [MarshalAs(UnmanagedType.LPWStr)] string uuid,
            int uuidLength,
            [MarshalAs(UnmanagedType.LPWStr)] string value,
            int valueLength);

        /// <summary>
        /// The notified bytes are marshalled into a managed array whose length comes from
        /// valueLength (parameter index 3).
        /// </summary>
        public delegate void NotificationHandler(
            [MarshalAs(UnmanagedType.LPWStr)] string uuid,
            int uuidLength,
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] byte[] value,
            int valueLength);

        /// <summary>
        /// Progress callback for WriteChunk, carrying a state code and the total and current
        /// amounts.
        /// </summary>
        public delegate void DownloadProgressHandler(int state, int total, int current);

        public static int Open()
        {
            return _open();
        }

        public static int Close()
        {
            return _close();
        }

        /// <summary>
        /// Set only while WriteChunk's native call runs; during that time Write returns -1 without
        /// calling the library.
        /// </summary>
        static bool exclusive_write = false;

        public static int StartScan(bool enableFilter)
        {
            return _startScan(enableFilter);
        }

        public static int StopScan()
        {
            return _stopScan();
        }

        /// <summary>
        /// addr must not be null, since its Length is read before the native call.
        /// </summary>
        public static int Connect(string addr)
        {
            return _connect(addr, addr.Length);
        }

        public static int Disconnect()
        {
            return _disconnect();
        }

        public static int DiscoverServices()
        {
            return _discoverServices();
        }

        public static int EnableNotification(string uuid)
        {
            return _enableNotification(uuid, uuid.Length);
        }

        public static int DisableNotification(string uuid)
        {
            return _disableNotification(uuid, uuid.Length);
        }

        /// <summary>
        /// Returns the native byte count or error code, and sets value to the received bytes
        /// followed by one extra zero byte, or leaves it null when nothing was read.
        /// </summary>
        public static int Read(string uuid, out byte[] value)
        {
            int requestBytes = 0;
            int responseBytes = 0;

            value = null;
            // A null uuid returns -1 before any native call, with value already set to null.
            if (uuid == null)
            {
                return -1;
            }

            // 바이트 수를 구한다.
            requestBytes = ClientWrapper._read(uuid, uuid.Length, ref value, ref responseBytes);
            // Only a positive size from the first call leads to the second call; zero or a
            // negative code is returned with value still null.
            if (requestBytes > 0)
            {
                // 값을 가져온다.
                responseBytes = requestBytes;
                // One byte more than reported, so a terminating zero fits after the data; for a
                // first result of 5 the buffer is 6 bytes, and a second result of 5 writes 0 at
                // index 5.
                value = new byte[responseBytes + 1];
                requestBytes = _read(uuid, uuid.Length, ref value, ref responseBytes);
                // The index is the second call's return value, so a result larger than the first
                // count would go out of range. A negative result is an error and is returned as is.
                if (requestBytes >= 0) value[requestBytes] = 0;
            }
            Debug.Log(String.Format("ClientWrapper.Read: ({0}) bytes, {1}", requestBytes, value));
            return requestBytes;
        }

        /// <summary>
        /// Returns -1 for a null uuid or while a chunked write is running; otherwise returns the
        /// native result.
        /// </summary>
        public static int Write(string uuid, byte[] value)
        {
            if (uuid == null)
            {
                return -1;
            }
            if (exclusive_write)
            {
                return -1;
            }
            // value must not be null, and its full length is sent.
            return ClientWrapper._write(uuid, uuid.Length, value, value.Length);
        }

        /// <summary>
        /// Only uuid is checked for null; chunk and filename must be non-null because their Length
        /// is read.
        /// </summary>
        public static void WriteChunk(string uuid, byte[] chunk, string filename, DownloadProgressHandler cbHandler)
        {
            if (uuid == null)
            {
                return;
            }
            // The flag brackets the native call, so any Write issued while _writeChunk is still
            // running gets -1.
            exclusive_write = true;
            ClientWrapper._writeChunk(uuid, uuid.Length, chunk, chunk.Length, filename, filename.Length, cbHandler);
            exclusive_write = false;
        }
    };
}
