// Stand-in for the Connection.Class types of the monitor maker's Connection library, which no
// registry serves: only the members that this project calls, worked out from its callers.
using System;

namespace Connection.Class
{
    public enum BaudRate
    {
        BaudRate115200 = 115200
    }

    /// <summary>
    /// What a connection needs to find its device: the USB HID vendor and product ids, and the
    /// BLE information. A USB HID link has no baud rate.
    /// </summary>
    public class Variable
    {
        public Variable(BaudRate baudRate, int vendorID, int productID, BLE_Information bleInformation)
        {
            VendorID = vendorID;
            ProductID = productID;
            BLEInformation = bleInformation;
        }

        public int VendorID { get; }
        public int ProductID { get; }
        public BLE_Information BLEInformation { get; }

        /// <summary>
        /// The BLE name, service, write and notify ids and packet size. Only the BLE radio reads
        /// them, and this stand-in has none.
        /// </summary>
        public class BLE_Information
        {
            public BLE_Information(string name, string serviceID, string writeID, string notifyID, int packetSize)
            {
            }
        }
    }

    /// <summary>
    /// A decoded reply: the device and command bytes and what the reply carries.
    /// </summary>
    public class Command
    {
        public byte Device { get; set; }
        public byte CMD { get; set; }
        public object Data { get; set; }
    }

    /// <summary>
    /// A command code and the frames that are written to the device for it.
    /// </summary>
    public class Message
    {
        public Message(byte cmd, byte[][] frames)
        {
            CMD = cmd;
            Frames = frames;
        }

        public byte CMD { get; }
        public byte[][] Frames { get; }
    }

    /// <summary>
    /// How long a connection that keeps its BLE link tries to open it again once it is lost.
    /// </summary>
    public class ConnectionKeep
    {
        public ConnectionKeep(TimeSpan interval)
        {
            Interval = interval;
        }

        public TimeSpan Interval { get; }
    }

    /// <summary>
    /// The outcome of a BLE connect: ErrorMessage is null when it succeeded.
    /// </summary>
    public class ConnectResult
    {
        public ConnectResult(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        public string ErrorMessage { get; }
    }
}
