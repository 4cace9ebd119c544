/*
 * Builds device replies by hand and feeds them to ReceiveMessage.Resolve, checking the decoded
 * command and data: user info, the clock, usual and diagnostic readings, the serial number, and
 * replies without data. Reply frames a payload with the 0x4D 0x51 header, length and checksum;
 * Reading packs a dated 7-byte record; UserInfoReply lays out a 62-byte user-info reply. The dated
 * tests first decode a user-info reply with offset year 10, because each reading's year is
 * expected back with that offset and 2000 added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WBP_Home_A_BT;
using WBP_Home_A_BT.Class;
using WBP_Home_A_BT.Enum;
using Xunit;

namespace WBPHomeABT.Tests
{
    /// <summary>
    /// One class, so that its tests run one at a time: the offset year that a user-info reply
    /// sets is shared by every decode of a dated reading.
    /// </summary>
    public class ReplyDecodingTests
    {
        /// <summary>
        /// A reply frame of the given size: 0x4D 0x51, the length (size less 3, its ninth bit and
        /// up in the high nibble of the command byte), the command, what fill writes at its
        /// indexes, and the checksum.
        /// </summary>
        private static byte[] Reply(Command command, int size, Action<byte[]> fill = null)
        {
            var frame = new byte[size];
            fill?.Invoke(frame);
            frame[0] = 0x4D;
            frame[1] = 0x51;
            frame[2] = (byte)(size - 3);
            // A 435-byte frame has length 432 (0x1B0): byte 2 becomes 0xB0 and the command byte
            // gets 0x10 ORed in.
            frame[3] = (byte)((byte)command | (((size - 3) >> 8) << 4));
            frame[^1] = (byte)(frame.Take(size - 1).Sum(b => b) % 256);
            return frame;
        }

        /// <summary>
        /// A 7-byte reading: pressures and pulse, then the year's low nibble with the month, the
        /// day with the hour's top 3 bits, the hour's low 2 bits with the minute, and the flags
        /// with the year's fifth bit on top.
        /// </summary>
        private static byte[] Reading(int sys, int dia, int pulse, int year, int month, int day, int hour, int minute, int flags)
        {
            // Worked example: hour 23 on day 13 gives byte 4 = (13 << 3) | (23 >> 2) = 109, and
            // minute 59 gives byte 5 = (3 << 6) | 59 = 251; year 16 leaves a zero low nibble and
            // sets byte 6's top bit.
            return new byte[]
            {
                (byte)sys, (byte)dia, (byte)pulse,
                (byte)(((year & 0x0F) << 4) | month),
                (byte)((day << 3) | (hour >> 2)),
                (byte)(((hour & 0x03) << 6) | minute),
                (byte)(((year >> 4) << 7) | flags),
            };
        }

        private static byte[] UserInfoReply(byte protocolMajor, byte protocolMinor, byte offsetYear, byte flags, byte mode)
        {
            // User id at 5, firmware text at 47, its date at 50 to 52, max users and memory at 53
            // and 54, flags 55, battery 56, protocol 57 and 58, offset year 59, mode 60, checksum
            // 61.
            return Reply(Command.userInfoRead, 62, f =>
            {
                Encoding.ASCII.GetBytes("PATIENT01").CopyTo(f, 5);
                Encoding.ASCII.GetBytes("1.2").CopyTo(f, 47);
                f[50] = 21; f[51] = 6; f[52] = 30;
                f[53] = 2; f[54] = 200;
                f[55] = flags;
                f[56] = 38;
                f[57] = protocolMajor; f[58] = protocolMinor;
                f[59] = offsetYear;
                f[60] = mode;
            });
        }

        private static object Decode(byte[] reply, Command expected)
        {
            var command = ReceiveMessage.Resolve(reply);
            Assert.Equal((byte)expected, command.CMD);
            return command.Data;
        }

        [Fact]
        public void UserInfo_DecodesIdFirmwareFlagsProtocolAndOffsetYear()
        {
            // Battery byte 38 is expected as 3.8, protocol bytes 13 and 4 as V1.3.4, and mode 1 as
            // DiagnosticMode.
            var info = Assert.IsType<UserInfo>(Decode(UserInfoReply(13, 4, 7, 0x05, 1), Command.userInfoRead));
            Assert.Equal("PATIENT01", info.UserID);
            Assert.Equal("1.2", info.FMVersion);
            Assert.Equal(new DateTime(2021, 6, 30), info.FMDate.DateTime);
            Assert.Equal(2, info.MaxUser);
            Assert.Equal(200, info.MaxMemory);
            Assert.Equal((false, true, false), (info.Diagnostic_Afib, info.Usual_Afib, info.Nocturmal_Mode));
            Assert.Equal(BPType.WBPHomeA, info.BP_Type);
            Assert.Equal(3.8f, info.BatteryVoltage);
            Assert.Equal("V1.3.4", info.ProtocolID);
            Assert.Equal(7, info.OffsetYear);
            Assert.Equal(CurrentMode.DiagnosticMode, info.Current_Mode);

            // Byte 57 below 10 gets 10 added: 0 and 13 give V1.0.13, which scores 1013 and so
            // takes no offset year.
            var older = Assert.IsType<UserInfo>(Decode(UserInfoReply(0, 13, 7, 0x0A, 0), Command.userInfoRead));
            Assert.Equal("V1.0.13", older.ProtocolID);
            Assert.Equal(0, older.OffsetYear);
            Assert.Equal((true, false, true), (older.Diagnostic_Afib, older.Usual_Afib, older.Nocturmal_Mode));
            Assert.Equal(BPType.WBPHome, older.BP_Type);
            Assert.Equal(CurrentMode.UsualMode, older.Current_Mode);
            // Mode 5, beyond the 0 and 1 above, is expected as Others.
            var other = Assert.IsType<UserInfo>(Decode(UserInfoReply(13, 4, 7, 0x06, 5), Command.userInfoRead));
            Assert.Equal((false, true, true), (other.Diagnostic_Afib, other.Usual_Afib, other.Nocturmal_Mode));
            Assert.Equal(CurrentMode.Others, other.Current_Mode);

            // Cut to 60 bytes, the reply still decodes as user info but with null data.
            Assert.Null(Decode(UserInfoReply(13, 4, 7, 0x0F, 1).Take(60).ToArray(), Command.userInfoRead));
        }

        [Fact]
        public void TimeRead_DecodesTheMonitorsClock()
        {
            var reply = Reply(Command.timeRead, 12, f => new byte[] { 26, 12, 13, 8, 5, 9 }.CopyTo(f, 5));
            Assert.Equal(new DateTime(2026, 12, 13, 8, 5, 9), Decode(reply, Command.timeRead));
        }

        [Fact]
        public void UsualData_DecodesReadingsFromByte32WithTheOffsetYear()
        {
            // Offset year 10 makes year field 16 decode as 2026 and 17 as 2027 below.
            Decode(UserInfoReply(13, 4, 10, 0, 0), Command.userInfoRead);

            // Byte 6 asks for four readings, but only three are present.
            var reply = Reply(Command.dataReadUsual, 32 + 3 * 7 + 1, f =>
            {
                f[6] = 4;
                // Readings sit at 32, 39 and 46; the checksum at 53 leaves no room for the fourth
                // asked for.
                Reading(128, 84, 71, 16, 12, 13, 23, 59, 0x21).CopyTo(f, 32);
                Reading(135, 88, 90, 17, 1, 31, 7, 5, 0x10).CopyTo(f, 39);
                // An all-zero reading is still returned, dated DateTimeOffset.MinValue.
                Reading(0, 0, 0, 0, 0, 0, 0, 0, 0).CopyTo(f, 46);
            });
            var readings = Assert.IsType<List<Data>>(Decode(reply, Command.dataReadUsual));

            Assert.Equal(3, readings.Count);
            Assert.Equal((128, 84, 71), (readings[0].Systole, readings[0].Diastole, readings[0].Pulse));
            Assert.Equal(new DateTime(2026, 12, 13, 23, 59, 0), readings[0].MeasureDateTime.DateTime);
            Assert.Equal(ArrhythmiaEnum.AFIB, readings[0].Arr);
            Assert.Equal(Data.DataTypeEnum.usual, readings[0].DataType);
            Assert.Equal(new DateTime(2027, 1, 31, 7, 5, 0), readings[1].MeasureDateTime.DateTime);
            Assert.Equal(ArrhythmiaEnum.noArr, readings[1].Arr);
            // The type follows each reading's flags, not the command: this reading in a usual
            // reply is diagnostic.
            Assert.Equal(Data.DataTypeEnum.diagnostic, readings[1].DataType);
            Assert.Equal(DateTimeOffset.MinValue, readings[2].MeasureDateTime);

            // A 6-byte reply holding no reading gives an empty list, not null.
            Assert.Empty(Assert.IsType<List<Data>>(Decode(Reply(Command.dataReadUsual, 6), Command.dataReadUsual)));
        }

        [Fact]
        public void DiagnosticData_Decodes56ReadingsThenAverageMorningAndEvening()
        {
            Decode(UserInfoReply(13, 4, 10, 0, 0), Command.userInfoRead);

            // The payload starts at byte 24; readings follow from byte 25, 7 bytes each.
            var reply = Reply(Command.dataReadDiagnostic, 24 + 410 + 1, f =>
            {
                f[7] = 2;
                Reading(141, 92, 66, 16, 12, 1, 6, 30, 0x04).CopyTo(f, 25);
                Reading(150, 95, 70, 16, 12, 1, 19, 45, 0x03).CopyTo(f, 32);
                // After 56 slots of 7 bytes from 25, the average, morning and evening values start
                // at 417, 424 and 431; the evening bytes end at 433, before the checksum at 434.
                new byte[] { 145, 93, 68 }.CopyTo(f, 25 + 56 * 7);
                new byte[] { 141, 92, 66 }.CopyTo(f, 25 + 57 * 7);
                new byte[] { 150, 95, 70 }.CopyTo(f, 25 + 58 * 7);
            });
            var readings = Assert.IsType<List<Data>>(Decode(reply, Command.dataReadDiagnostic));

            Assert.Equal(59, readings.Count);
            Assert.All(readings, r => Assert.Equal(Data.DataTypeEnum.diagnostic, r.DataType));
            Assert.Equal(new DateTime(2026, 12, 1, 6, 30, 0), readings[0].MeasureDateTime.DateTime);
            Assert.Equal((Data.AMPM.am, ArrhythmiaEnum.noArr), (readings[0].Ampm, readings[0].Arr));
            Assert.Equal((150, 95, 70), (readings[1].Systole, readings[1].Diastole, readings[1].Pulse));
            Assert.Equal(new DateTime(2026, 12, 1, 19, 45, 0), readings[1].MeasureDateTime.DateTime);
            Assert.Equal((Data.AMPM.pm, ArrhythmiaEnum.AFIB), (readings[1].Ampm, readings[1].Arr));
            // Slot 55 is never filled, yet all 56 slots come back, empty ones dated MinValue with
            // Ampm none.
            Assert.Equal(DateTimeOffset.MinValue, readings[55].MeasureDateTime);
            Assert.Equal(Data.AMPM.none, readings[55].Ampm);
            Assert.Equal(
                new[] { (Data.DateTypeEnum.Average, 145, 93, 68), (Data.DateTypeEnum.Morning, 141, 92, 66), (Data.DateTypeEnum.Evening, 150, 95, 70) },
                readings.Skip(56).Select(r => (r.DateType, r.Systole, r.Diastole, r.Pulse)));

            // At 100 bytes, too short for the 56 slots, the reply decodes to an empty list despite
            // byte 7 being 2 as above.
            Assert.Empty(Assert.IsType<List<Data>>(Decode(Reply(Command.dataReadDiagnostic, 100, f => f[7] = 2), Command.dataReadDiagnostic)));
        }

        [Fact]
        public void DeviceSN_EndsAtTheFirstZeroAndHoldsAtMost20Bytes()
        {
            var reply = Reply(Command.deviceSNRead, 27, f => Encoding.ASCII.GetBytes("SN1234").CopyTo(f, 5));
            Assert.Equal("SN1234", Decode(reply, Command.deviceSNRead));

            var full = Reply(Command.deviceSNRead, 32, f => Encoding.ASCII.GetBytes("ABCDEFGHIJKLMNOPQRSTUVWXY").CopyTo(f, 5));
            // 25 characters fill bytes 5 to 29, but only the first 20 come back.
            Assert.Equal("ABCDEFGHIJKLMNOPQRST", Decode(full, Command.deviceSNRead));
        }

        [Fact]
        public void NackAndEmptyReplies_DecodeToTheirCommandWithoutData()
        {
            // Checksum: 0x4D + 0x51 + 0x02 + 0x91 = 305, and 305 mod 256 = 0x31.
            Assert.Null(Decode(new byte[] { 0x4D, 0x51, 0x02, 0x91, 0x31 }, Command.NACK));
            // The same command byte with length 3 and one zero payload byte decodes to CMD 0x01
            // instead of NACK.
            Assert.Equal(0x01, ReceiveMessage.Resolve(new byte[] { 0x4D, 0x51, 0x03, 0x91, 0x00, 0x32 }).CMD);

            foreach (var command in new[] { Command.timeWrite, Command.userIDWrite, Command.dataClearSelectMode, Command.dataClearCurrentMode })
            {
                // Replies to the write and clear commands are 6 bytes and decode to their own code
                // with null data.
                Assert.Null(Decode(Reply(command, 6), command));
            }
        }
    }
}
