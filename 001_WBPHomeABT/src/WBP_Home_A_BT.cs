/*
 * Adapts the base Connection to this blood-pressure monitor: transport settings, per-command
 * timeouts, a user info read after a USB connection to learn the year offset, and reassembly of
 * reply frames from incoming chunks. Resolve gathers chunks in messageReceiced until the length
 * from the header is reached and the checksum matches, then passes the frame to
 * ReceiveMessage.Resolve, stores the result in command and sets the event the sender waits on.
 * Bytes beyond a frame are repackaged and fed back in so the next frame survives.
 */
using Connection;
using Connection.Class;
using Connection.USB;
using System;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using System.Collections.Concurrent;
using WBP_Home_A_BT.Class;
using WBP_Home_A_BT.Enum;
using UsbHid;

namespace WBP_Home_A_BT
{
    public class WBP_Home_A_BT :Connection.Connection
    {
        #region Protocol

        private const byte Header = 0x4D;
        private const byte Device = 0x51;
        #endregion

        public WBP_Home_A_BT(string key) : base(key, false)
        {

        }

        public WBP_Home_A_BT(string key, ConnectedDevice hidDevice) : base(key, hidDevice)
        {

        }

        readonly Variable _Variable = new Variable(BaudRate.BaudRate115200, 1241, 46420,
            new Variable.BLE_Information(BLEName, "65520", "65521", "65522", 20));

        public override Variable Variable
        {
            get
            {
                return _Variable;
            }
        }

        protected override void InitBLE()
        {
            // Keep-alive every 1.4 minutes, 84 seconds, set before base initialization.
            ConnectionKeep = new ConnectionKeep(TimeSpan.FromMinutes(1.4));
            base.InitBLE();
        }
        protected override int GetTimeout(byte Command,ref Connection.Class.Command Result)
        {
            Enum.Command cmd = (Enum.Command)Command;
            switch (cmd)
            {
                // Clearing data gets three times the 5000 allowed for the diagnostic read and ID
                // write.
                case Enum.Command.dataReadDiagnostic:
                    return 5000;
                case Enum.Command.userIDWrite:
                    return 5000;
                case Enum.Command.dataClearCurrentMode:
                    return 15000;
                case Enum.Command.dataClearSelectMode:
                    return 15000;
                default:
                    return base.GetTimeout(Command , ref Result);
            }
        }

        public const string BLEName = "WatchBP Home";

        protected override void Device_OnConnected(UsbHidDevice device)
        {
            Thread.Sleep(1000);

            // Same frame as ToCommand.userInfoRead; decoding its reply also sets ReceiveMessage's
            // static year offset.
            var message = new Message((byte)Enum.Command.userInfoRead, new byte[][] 
                        { 
                            new byte[] { Header, 0xFF,0x02,(byte)Enum.Command.userInfoRead, 0x5B} 
                        });
            var result = SendMessage(message, null, 3, true, 1000);
            // A NACK, no reply, or data that is not UserInfo each return before CallOnConnected,
            // so the connected event only follows a successful read.
            if (result.callback.CMD == (byte)Enum.Command.NACK)
            {
                Console.WriteLine("NACK");
                return;
            }
            if (result.isReceived == false)
            {
                Console.WriteLine("Failed");
                return;
            }

            if (!(result.callback.Data is UserInfo info))
            {
                Console.WriteLine("Failed");
                return;
            }
           
            _Offset_Year = info.OffsetYear;
            
            CallOnConnected();

        }
        /// <summary>
        /// 0xFF until a user info read on connection succeeds.
        /// </summary>
        private int _Offset_Year = 0xFF;
        public int Offset_Year => _Offset_Year;
        public WBP_Home_A_BT(string key, bool KeepConnection) : base(key, KeepConnection)
        {

        }

        protected override byte[] GetEffectiveByte(byte[] Bytes)
        {
            // Byte 1 is the payload count and the payload starts at byte 2, so {x, 3, a, b, c}
            // gives {a, b, c}.
            var result = new byte[Bytes[1]];
            Array.Copy(Bytes, 2, result, 0, Bytes[1]);
            return result;
        }

        protected override void Resolve(byte[] EffectiveByte, AutoResetEvent ResolveEvent)
        {
            CallOnReceivedRaw(EffectiveByte);

            // At the start of a frame, bytes before the first Header followed by Device are
            // dropped. If the only Header is the last byte, nothing is dropped here.
            if(messageLength == 0 && messageReceiced.Count == 0)
            {
                var index = 0;
                // Steps one byte past each Header not followed by Device; {0x00, 0x4D, 0x51, ...}
                // stops at 1 and the leading byte is cut.
                while(index != -1)
                {
                    index = Array.IndexOf(EffectiveByte, Header, index);
                    if (index != -1)
                    {
                        if (EffectiveByte.Length >= index + 2)
                        {
                            if (EffectiveByte[index + 1] == Device)
                            {
                                break;
                            }
                            index += 1;
                        }
                        else
                        {
                            index = -1;
                        }
                    }
                }

                if (index > 0)
                {
                    var bytes = new byte[EffectiveByte.Length - index];
                    Array.Copy(EffectiveByte, index, bytes, 0, EffectiveByte.Length - index);
                    EffectiveByte = bytes;
                }
            }

            // At frame start, a chunk opening with Header but a different second byte is dropped,
            // while a lone Header byte is kept. Any other chunk that arrives while no frame is under
            // way is dropped too, so that the next chunk is searched for a frame start again.
            if(messageLength == 0 && EffectiveByte[0] == Header)
            {
                if (EffectiveByte.Length > 1)
                {
                    if (EffectiveByte[1] == Device)
                    {
                        messageReceiced.AddRange(EffectiveByte);
                    }
                }
                else
                {
                    messageReceiced.AddRange(EffectiveByte);
                }
            }
            else if (messageReceiced.Count > 0)
            {
                messageReceiced.AddRange(EffectiveByte);
            }

            if (messageLength == 0 && messageReceiced.Count>=4 && messageReceiced.Count >= 2 && messageReceiced[0] == Header && messageReceiced[1] == Device)
            {
                // Byte 2 plus the high nibble of byte 3 times 256; it counts bytes after the
                // length byte, so length 2 with command 0x01 completes at 5 bytes.
                messageLength = messageReceiced[2] + ((messageReceiced[3] & 0xF0) * 16);
            }

            if (messageLength != 0)
            {
                // Buffer and length are reset before signalling, so the next chunk starts a new
                // frame.
                if(messageReceiced.Count == messageLength + 3 && PrivateFunction.ChecksumOK(messageReceiced))
                {
                    command = ReceiveMessage.Resolve(messageReceiced.ToArray());
                    messageReceiced.Clear();

                    messageLength = 0;
                    ResolveEvent.Set();
                }
                else if (messageReceiced.Count > messageLength + 3)
                {
                    //Oops!多讀了><

                    var messageDone = new byte[messageLength + 3];
                    // The first messageLength + 3 bytes are the finished frame; the rest is
                    // prefixed with 0 and its count, the shape GetEffectiveByte unpacks, so it can
                    // re-enter as a fresh chunk.
                    var messageOpps = new List<byte>();

                    Array.Copy(messageReceiced.ToArray(), messageDone, messageLength + 3);
                    var more = new byte[messageReceiced.Count - (messageLength + 3)];
                    messageReceiced.CopyTo(messageLength + 3, more, 0, more.Length);

                    messageOpps.AddRange(new byte[] {
                        0,
                        (byte)more.Length,
                    });

                    messageOpps.AddRange(more);

                    // A split-off frame failing its checksum is dropped without signalling.
                    if (PrivateFunction.ChecksumOK(messageDone.ToList()))
                    {
                        command = ReceiveMessage.Resolve(messageDone);
                        messageReceiced.Clear();

                        messageLength = 0;
                        ResolveEvent.Set();
                    }

                    // Emptied either way so the leftover is reassembled from scratch.
                    messageReceiced.Clear();
                    messageLength = 0;

                    // Leftover without any Header is discarded; otherwise it goes back through
                    // ReceivedMessage.
                    if(messageOpps.IndexOf (Header) != -1 )
                    {
                        messageReceiced.Clear();
                        ReceivedMessage(messageOpps.ToArray());
                    }

                }
            }
        }
    }
}
