// Stand-in for the USB HID layer of the monitor maker's Connection library, which no registry
// serves. The USB HID stack is not rebuilt: Find reports no device on this machine. A device
// that is open already is a stream of reports, read and written as they are.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace UsbHid
{
    public class UsbHidDevice : IDisposable
    {
        private readonly Stream stream;

        public UsbHidDevice(string devicePath, Stream stream)
        {
            DevicePath = devicePath;
            this.stream = stream;
        }

        public string DevicePath { get; }

        /// <summary>
        /// Raised with each input report, off the caller's thread.
        /// </summary>
        public event Action<byte[]> ReportReceived;

        /// <summary>
        /// Raised once when the reports end: the device went or was closed.
        /// </summary>
        public event Action Removed;

        /// <summary>
        /// The device with these ids that is plugged in, or null. There is no HID stack here, so
        /// none is.
        /// </summary>
        public static UsbHidDevice Find(int vendorID, int productID)
        {
            return null;
        }

        public void Write(byte[] report)
        {
            stream.Write(report, 0, report.Length);
            stream.Flush();
        }

        public void StartReading()
        {
            Task.Run(() =>
            {
                var buffer = new byte[65];
                try
                {
                    int count;
                    while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        ReportReceived?.Invoke(buffer.Take(count).ToArray());
                    }
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                {
                }
                Removed?.Invoke();
            });
        }

        public void Dispose()
        {
            stream.Dispose();
        }
    }
}

namespace Connection.USB
{
    /// <summary>
    /// A device that the caller has opened already and hands to the connection.
    /// </summary>
    public class ConnectedDevice
    {
        public ConnectedDevice(UsbHid.UsbHidDevice device)
        {
            Device = device;
        }

        public UsbHid.UsbHidDevice Device { get; }
    }
}
