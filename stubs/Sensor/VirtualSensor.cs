// Stand-in for the launch sensor on the other end of the native Bluetooth plugin: the controls of the
// virtual sensor in stubs/plugin (libplugin.so, the "plugin" that BLEClient.ClientWrapper imports),
// for tests and the player. Strings cross as UTF-8; the game's own calls cross as UTF-16.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace StandIn.Sensor
{
    /// <summary>One write that the sensor received: FileName is null for a plain write, the file name for a firmware chunk.</summary>
    public sealed class SensorWrite
    {
        public string Uuid;
        public string FileName;
        public byte[] Data;
    }

    public static class VirtualSensor
    {
        private const string Lib = "plugin";

        /// <summary>Serial number characteristic (read).</summary>
        public const string SerialUuid = "86602001-6b7e-439a-bdd1-489a3213e9bb";
        /// <summary>Firmware versions characteristic (read), JSON {"mmi":"x.y.z ...","lm":"..."}.</summary>
        public const string FirmwareUuid = "86602003-6b7e-439a-bdd1-489a3213e9bb";
        /// <summary>Commands from the game (write; the game prefixes 0x11).</summary>
        public const string CommandUuid = "86602101-6b7e-439a-bdd1-489a3213e9bb";
        /// <summary>Sensor messages to the game (notify; byte 0 is the message type).</summary>
        public const string MessageUuid = "86602102-6b7e-439a-bdd1-489a3213e9bb";
        /// <summary>Firmware chunks from the game (chunk write).</summary>
        public const string FirmwareChunkUuid = "86602201-6b7e-439a-bdd1-489a3213e9bb";

        /// <summary>The connection state of a link up, as the plugin reports it to the game.</summary>
        public const int Connected = 2;

        /// <summary>Message types (byte 0 of a value on the message characteristic), as DRANOFENConnector.MessageProtocol
        /// numbers them: event (payload: the event message), IR (uint32 little-endian code + optional repeat byte),
        /// battery (level 0-100, charging status; 2 = charging).</summary>
        public const byte EventMessage = 0x11, IRMessage = 0x12, BatteryMessage = 0x14;

        /// <summary>The result of Inject when the value reached the game.</summary>
        public const int Delivered = 0;

        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        private static extern void vs_add_device([MarshalAs(UnmanagedType.LPUTF8Str)] string name, [MarshalAs(UnmanagedType.LPUTF8Str)] string address, int rssi);

        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        private static extern void vs_drop_link();

        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        private static extern void vs_set_characteristic([MarshalAs(UnmanagedType.LPUTF8Str)] string uuid, byte[] value, int length);

        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        private static extern int vs_inject([MarshalAs(UnmanagedType.LPUTF8Str)] string uuid, byte[] value, int length);

        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        private static extern int vs_is_notifying([MarshalAs(UnmanagedType.LPUTF8Str)] string uuid);

        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        private static extern int vs_get_state();

        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        private static extern int vs_is_scanning();

        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        private static extern int vs_get_connected(byte[] name, int cap);

        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        private static extern int vs_write_count();

        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        private static extern int vs_get_write(int index, byte[] uuid, int uuidCap, byte[] filename, int filenameCap, byte[] data, int dataCap);

        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        private static extern void vs_clear_writes();

        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        private static extern void vs_reset();

        /// <summary>Puts a sensor in range (or updates its signal); a running scan reports it at once. The game
        /// connects by the name's part before '-', e.g. "DRANOFEN_SN0001AB-1", and shows that part as "DRANOFEN_SN-0001"
        /// (it needs at least 15 characters; address defaults to the name).</summary>
        public static void AddDevice(string name, string address = null, int rssi = -60) => vs_add_device(name, address ?? "", rssi);

        /// <summary>The sensor ends the link from its side (the game is told DISCONNECTED).</summary>
        public static void DropLink() => vs_drop_link();

        /// <summary>Sets the value that the game's reads of a characteristic get.</summary>
        public static void SetCharacteristic(string uuid, byte[] value) => vs_set_characteristic(uuid, value ?? Array.Empty<byte>(), value?.Length ?? 0);

        public static void SetCharacteristic(string uuid, string value) => SetCharacteristic(uuid, Encoding.UTF8.GetBytes(value ?? ""));

        /// <summary>Sets the serial number that the game reads after connecting.</summary>
        public static void SetSerial(string serial) => SetCharacteristic(SerialUuid, serial);

        /// <summary>Sets the firmware versions that the game reads after connecting.</summary>
        public static void SetFirmware(string mmi, string lm) =>
            SetCharacteristic(FirmwareUuid, "{\"mmi\":\"" + mmi + "\",\"lm\":\"" + lm + "\"}");

        /// <summary>The sensor sends a value on a characteristic (default: the message characteristic); it
        /// reaches the game's value-changed callback. Returns Delivered, -1 when no sensor is connected, -2 when the
        /// game has not enabled notification on it yet, -3 when no callback is registered.</summary>
        public static int Inject(byte[] value, string uuid = MessageUuid) => vs_inject(uuid, value ?? Array.Empty<byte>(), value?.Length ?? 0);

        /// <summary>A sensor message: the type byte, then the payload.</summary>
        public static int InjectMessage(byte type, params byte[] payload)
        {
            byte[] value = new byte[1 + (payload?.Length ?? 0)];
            value[0] = type;
            payload?.CopyTo(value, 1);
            return Inject(value);
        }

        /// <summary>True when the game has enabled notification on the characteristic (on the link up now).</summary>
        public static bool IsNotifying(string uuid = MessageUuid) => vs_is_notifying(uuid) != 0;

        public static bool IsConnected => vs_get_state() == Connected;

        public static bool IsScanning => vs_is_scanning() != 0;

        /// <summary>The name of the connected sensor, or null.</summary>
        public static string ConnectedName
        {
            get
            {
                byte[] buffer = new byte[256];
                int length = vs_get_connected(buffer, buffer.Length);
                return length < 0 ? null : Encoding.UTF8.GetString(buffer, 0, Math.Min(length, buffer.Length - 1));
            }
        }

        /// <summary>Every write received since the last ClearWrites or Reset, oldest first.</summary>
        public static List<SensorWrite> GetWrites()
        {
            var list = new List<SensorWrite>();
            int count = vs_write_count();
            for (int i = 0; i < count; i++)
            {
                byte[] uuid = new byte[128];
                byte[] file = new byte[128];
                int length = vs_get_write(i, uuid, uuid.Length, file, file.Length, null, 0);
                if (length < 0) break;
                byte[] data = new byte[length];
                vs_get_write(i, uuid, uuid.Length, file, file.Length, data, data.Length);
                string fileName = CString(file);
                list.Add(new SensorWrite { Uuid = CString(uuid), FileName = fileName.Length == 0 ? null : fileName, Data = data });
            }
            return list;
        }

        /// <summary>The commands the game sent (writes to the command characteristic), without the 0x11 prefix.</summary>
        public static List<byte[]> GetCommands()
        {
            var list = new List<byte[]>();
            foreach (SensorWrite w in GetWrites())
            {
                if (w.FileName != null || !string.Equals(w.Uuid, CommandUuid, StringComparison.OrdinalIgnoreCase)) continue;
                int skip = w.Data.Length > 0 && w.Data[0] == 0x11 ? 1 : 0;
                byte[] command = new byte[w.Data.Length - skip];
                Array.Copy(w.Data, skip, command, 0, command.Length);
                list.Add(command);
            }
            return list;
        }

        public static void ClearWrites() => vs_clear_writes();

        /// <summary>No sensors, values, writes, link or scan; the game's registered callbacks stay.</summary>
        public static void Reset() => vs_reset();

        private static string CString(byte[] buffer)
        {
            int end = Array.IndexOf(buffer, (byte)0);
            return Encoding.UTF8.GetString(buffer, 0, end < 0 ? buffer.Length : end);
        }
    }
}
