// Stand-in for the BLE scanner of the monitor maker's Connection library, which no registry
// serves. The Bluetooth LE radio is not rebuilt: BLE_Radio hears no device and opens none, so
// on this machine a scan finds nothing and a BLE connect finds no device.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Connection.Class;
using Connection.Class.GATT;
using UsbHid;

namespace Connection
{
    /// <summary>
    /// Scans every interval for devices whose name is in the list, and reports the ones that
    /// appear, the ones that go and the signal strength of those in range.
    /// </summary>
    public static class BLE_Scanner
    {
        private static readonly Dictionary<ulong, BLE_Device> inRange = new Dictionary<ulong, BLE_Device>();
        private static List<string> names = new List<string>();
        private static int interval;
        private static Timer timer;

        public static event EventHandler<DeviceAddedEventArgs> DeviceAdded;
        public static event EventHandler<DeviceRemovedEventArgs> DeviceRemoved;
        public static event EventHandler<Dictionary<ulong, int>> SignalStrengthUpdated;

        public static void InitScan(List<string> Names, int Interval)
        {
            names = Names;
            interval = Interval;
        }

        public static void StartScan()
        {
            timer?.Dispose();
            timer = new Timer(_ => Scan(), null, 0, interval);
        }

        public static void StopScan()
        {
            timer?.Dispose();
            lock (inRange)
            {
                inRange.Clear();
            }
        }

        private static void Scan()
        {
            lock (inRange)
            {
                var heard = BLE_Radio.Heard().Where(h => names.Contains(h.Device.Name)).ToList();
                foreach (var h in heard.Where(h => !inRange.ContainsKey(h.Device.Address)))
                {
                    inRange[h.Device.Address] = h.Device;
                    DeviceAdded?.Invoke(null, new DeviceAddedEventArgs(h.Device));
                }
                foreach (var gone in inRange.Values.Where(d => !heard.Any(h => h.Device.Address == d.Address)).ToList())
                {
                    inRange.Remove(gone.Address);
                    DeviceRemoved?.Invoke(null, new DeviceRemovedEventArgs(gone));
                }
                SignalStrengthUpdated?.Invoke(null, heard.ToDictionary(h => h.Device.Address, h => h.SignalStrength));
            }
        }
    }

    /// <summary>
    /// The Bluetooth LE radio, which this stand-in does not have.
    /// </summary>
    internal static class BLE_Radio
    {
        /// <summary>
        /// The devices heard advertising since the last call, with their signal strength.
        /// </summary>
        internal static IEnumerable<(BLE_Device Device, int SignalStrength)> Heard()
        {
            return Enumerable.Empty<(BLE_Device, int)>();
        }

        /// <summary>
        /// Opens the device with this id through its service, write and notify ids, as a link of
        /// reports like a USB HID device's, or gives null when no device answers.
        /// </summary>
        internal static UsbHidDevice Open(string id, Variable.BLE_Information information)
        {
            return null;
        }
    }
}

namespace Connection.Class.GATT
{
    public class BLE_Device
    {
        public string Name { get; set; }
        public ulong Address { get; set; }
        public string Id { get; set; }
    }

    public class DeviceAddedEventArgs : EventArgs
    {
        public DeviceAddedEventArgs(BLE_Device device)
        {
            Device = device;
        }

        public BLE_Device Device { get; }
    }

    public class DeviceRemovedEventArgs : EventArgs
    {
        public DeviceRemovedEventArgs(BLE_Device device)
        {
            Device = device;
        }

        public BLE_Device Device { get; }
    }
}
