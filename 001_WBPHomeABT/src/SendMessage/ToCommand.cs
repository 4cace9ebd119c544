/*
 * Builds request frames of header 0x4D, 0xFF, a length byte, the command, any payload and a
 * checksum, each as a single-frame Message tagged with its command value. The length byte counts
 * command, payload and checksum, so a bare request uses 2 and timeWrite uses 8.
 */
using Connection;
using Connection.Class;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WBP_Home_A_BT.Enum;

namespace WBP_Home_A_BT.SendMessage
{
    public static class ToCommand
    {
        #region Command
        /// <summary>
        /// 清除目前模式的資料
        /// </summary>
        public static Message dataClearCurrentMode()
        {
            // The last byte of each fixed frame is the precomputed checksum, the sum of the four
            // before it modulo 256, so it must change with any other byte.
            return new Message((byte)Enum.Command.dataClearCurrentMode, new byte[][]
                {
                    new byte[]{0X4D, 0XFF, 0X02, 0X03, 0X51 }
                });
        }
        public static Message dataClearSelectMode(bool diagnostic_Mode, bool usual_Mode)
        {
            // Bit 0 selects usual data and bit 1 diagnostic data, so both give 0x03 and neither
            // 0x00.
            byte bitTrans = 0x00;
            if (usual_Mode)
                bitTrans += 0x01;
            if (diagnostic_Mode)
                bitTrans += 0x02;


            List<byte> bytes = new List<byte>(6);
            bytes.AddRange(new byte[] { 0X4D, 0XFF, 0X3, 0X02, bitTrans});
            bytes.AddRange(PrivateFunction.GetChecksum(bytes));

            return new Message((byte)Enum.Command.dataClearSelectMode, new byte[][]
                {
                   bytes.ToArray()
                });
        }
        /// <summary>
        /// 讀取診斷資料
        /// </summary>

        public static Message dataReadDiagnostic()
        {
            return new Message((byte)Enum.Command.dataReadDiagnostic, new byte[][]
                {
                    new byte[]{0X4D, 0XFF, 0X02, 0X01, 0X4F }
                });
        }
      
        public static Message dataReadUsual()
        {
            return new Message((byte)Enum.Command.dataReadUsual, new byte[][] 
                { 
                    new byte[] { 0x4D, 0xFF,0x02,(byte)Enum.Command.dataReadUsual, 0x4E} 
                });
        }
        public static Message deviceSNRead()
        {
            // This request carries one zero payload byte, hence length 3 and the different
            // checksum.
            return new Message((byte)Enum.Command.deviceSNRead, new byte[][] { new byte[] {  0x4D, 0xFF, 0x03, (byte)Enum.Command.deviceSNRead, 0x00,0x5E} });
        }
        public static Message timeRead()
        {
            return new Message((byte)Enum.Command.timeRead, new byte[][] { new byte[] { 0x4D, 0xFF, 0x02, (byte)Enum.Command.timeRead, 0x5A } });
        }
        public static Message timeWrite(DateTime dateTime)
        {
            var bytes = new List<byte>(14);
            bytes.AddRange( new byte[] { 0x4D, 0xFF, 0x08, (byte)Enum.Command.timeWrite });
            // The year goes out as one byte counted from 2000, without the device's year offset.
            bytes.Add((byte)(dateTime.Year - 2000));
            bytes.Add((byte)dateTime.Month);
            bytes.Add((byte)dateTime.Day);
            bytes.Add((byte)dateTime.Hour);
            bytes.Add((byte)dateTime.Minute);
            bytes.Add((byte)dateTime.Second);
            bytes.AddRange(PrivateFunction.GetChecksum(bytes));
            return new Message((byte)Enum.Command.timeWrite, new byte[][] { bytes.ToArray() });
        }

        public static Message userIDWrite(string ID)
        {
            //ID長度最多11
            var bytes = new List<byte>(27);
            // Length 0x18 is 24: command, a zero byte, 11 ID bytes, 10 zero bytes and the
            // checksum.
            bytes.AddRange(new byte[] { 0x4D, 0xFF, 0x18, (byte)Enum.Command.userIDWrite, 0x00 });
            // Longer IDs are cut to 11 characters and shorter ones padded with zero bytes;
            // non-ASCII characters are encoded as '?'.
            ID = ID.Substring(0, Math.Min(11, ID.Length));
            bytes.AddRange(Encoding.ASCII.GetBytes(ID));
            bytes.AddRange(new byte[11 - ID.Length]);
            bytes.AddRange(new byte[10]);
            bytes.AddRange(PrivateFunction.GetChecksum(bytes));
            return new Message((byte)Enum.Command.userIDWrite, new byte[][] { bytes.ToArray() });
        }

        public static Message userInfoRead()
        {
            return new Message((byte)Enum.Command.userInfoRead, new byte[][] { new byte[] { 0x4D, 0xFF, 0x02, (byte)Enum.Command.userInfoRead, 0x5B } });
        }
        #endregion
    }
}
