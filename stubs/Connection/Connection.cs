// Stand-in for Connection, the base class of the monitor maker's Connection library, which no
// registry serves: only the members that this project calls, worked out from its callers. Its
// licence check knows no valid key and makes none, so it refuses every key. The device and the
// radio beneath it are plain stand-ins (UsbHidDevice, BLE_Radio); sending, waiting, retrying,
// handing replies to Resolve and raising the events are done for real.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Connection.Class;
using Connection.USB;
using UsbHid;

namespace Connection
{
    public abstract class Connection : IDisposable
    {
        private const string Unreachable = "Device is unreachable (i.e. out of range or shutoff)";

        /// <summary>
        /// The reply being put together by Resolve: its length once known, its bytes, and the
        /// command decoded from it.
        /// </summary>
        protected int messageLength;
        protected List<byte> messageReceiced = new List<byte>();
        protected Command command;

        private readonly AutoResetEvent replyEvent = new AutoResetEvent(false);
        private readonly object sendLock = new object();
        private readonly bool keepConnection;
        private UsbHidDevice device;
        private string bleID;
        private Timer watcher;
        private bool disposed;

        protected Connection(string key, bool KeepConnection)
        {
            CheckKey(key);
            keepConnection = KeepConnection;
        }

        protected Connection(string key, ConnectedDevice hidDevice)
        {
            CheckKey(key);
            Attach(hidDevice.Device);
        }

        public abstract Variable Variable { get; }

        /// <summary>
        /// Set by the subclass when a BLE link is started.
        /// </summary>
        protected ConnectionKeep ConnectionKeep { get; set; }

        public string DevicePath { get; private set; }

        public event Action OnConnected;
        public event Action OnDisConnected;
        public event Action<byte[]> OnReceivedRaw;

        private static void CheckKey(string key)
        {
            throw new UnauthorizedAccessException("The licence key was refused.");
        }

        /// <summary>
        /// Starts a BLE link with no partial reply left over.
        /// </summary>
        protected virtual void InitBLE()
        {
            lock (sendLock)
            {
                messageReceiced.Clear();
                messageLength = 0;
            }
        }

        /// <summary>
        /// How long, in ms, to wait for the reply to a command.
        /// </summary>
        protected virtual int GetTimeout(byte Command, ref Command Result)
        {
            return 3000;
        }

        protected virtual void Device_OnConnected(UsbHidDevice device)
        {
            CallOnConnected();
        }

        /// <summary>
        /// The part of a received report that holds the reply's bytes.
        /// </summary>
        protected virtual byte[] GetEffectiveByte(byte[] Bytes)
        {
            return Bytes;
        }

        /// <summary>
        /// Takes the bytes of each report in turn, sets command and ResolveEvent once a whole
        /// reply is decoded.
        /// </summary>
        protected abstract void Resolve(byte[] EffectiveByte, AutoResetEvent ResolveEvent);

        protected void ReceivedMessage(byte[] bytes)
        {
            Resolve(GetEffectiveByte(bytes), replyEvent);
        }

        protected void CallOnConnected()
        {
            OnConnected?.Invoke();
        }

        protected void CallOnReceivedRaw(byte[] bytes)
        {
            OnReceivedRaw?.Invoke(bytes);
        }

        /// <summary>
        /// Writes each frame of the message as a report [0, length, frame] and waits for the
        /// reply, for Timeout ms or else as long as GetTimeout gives, trying up to Retry times.
        /// ClearBuffer drops any partial reply before each try. With no reply, callback is Result,
        /// or a command holding the message's code.
        /// </summary>
        public (bool isReceived, Command callback) SendMessage(Message message, Command Result = null, int Retry = 3, bool ClearBuffer = true, int Timeout = 0)
        {
            Result ??= new Command { CMD = message.CMD };
            int wait = Timeout > 0 ? Timeout : GetTimeout(message.CMD, ref Result);
            lock (sendLock)
            {
                for (int i = 0; i < Retry; i++)
                {
                    var link = device;
                    if (link == null)
                        break;
                    if (ClearBuffer)
                    {
                        messageReceiced.Clear();
                        messageLength = 0;
                    }
                    replyEvent.Reset();
                    foreach (var frame in message.Frames)
                    {
                        link.Write(new byte[] { 0, (byte)frame.Length }.Concat(frame).ToArray());
                    }
                    if (replyEvent.WaitOne(wait))
                        return (true, command);
                }
            }
            return (false, Result);
        }

        public Task<(bool isReceived, Command callback)> SendMessageAsync(Message message)
        {
            return Task.Run(() => SendMessage(message));
        }

        /// <summary>
        /// Looks every second for the USB HID device with Variable's ids while none is connected.
        /// </summary>
        public void InitDeviceWatcher()
        {
            watcher?.Dispose();
            watcher = new Timer(_ =>
            {
                if (device == null && UsbHidDevice.Find(Variable.VendorID, Variable.ProductID) is UsbHidDevice found)
                    Attach(found);
            }, null, 0, 1000);
        }

        public Task<ConnectResult> ConnectWithBLE(string id)
        {
            return Task.Run(() =>
            {
                InitBLE();
                var link = BLE_Radio.Open(id, Variable.BLEInformation);
                if (link == null)
                    return new ConnectResult(Unreachable);
                bleID = id;
                Attach(link);
                return new ConnectResult(null);
            });
        }

        public Task<bool> DisconnectWithBLE()
        {
            return Task.Run(() =>
            {
                var link = device;
                if (bleID == null || link == null)
                    return false;
                bleID = null;
                link.Dispose();
                return true;
            });
        }

        private void Attach(UsbHidDevice link)
        {
            device = link;
            DevicePath = link.DevicePath;
            link.ReportReceived += ReceivedMessage;
            link.Removed += () => Detach(link);
            link.StartReading();
            Task.Run(() => Device_OnConnected(link));
        }

        /// <summary>
        /// A link that went is reported; a lost BLE link is opened again, while the connection
        /// keeps its link, for as long as ConnectionKeep gives.
        /// </summary>
        private void Detach(UsbHidDevice link)
        {
            if (Interlocked.CompareExchange(ref device, null, link) != link)
                return;
            DevicePath = null;
            link.Dispose();
            OnDisConnected?.Invoke();

            var id = bleID;
            bleID = null;
            if (!keepConnection || id == null || ConnectionKeep == null)
                return;
            var until = DateTime.UtcNow + ConnectionKeep.Interval;
            while (!disposed && DateTime.UtcNow < until && ConnectWithBLE(id).Result.ErrorMessage != null)
            {
                Thread.Sleep(1000);
            }
        }

        public void Dispose()
        {
            disposed = true;
            bleID = null;
            watcher?.Dispose();
            device?.Dispose();
        }
    }
}
