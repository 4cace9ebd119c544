/*
 * Builds each outgoing command through ToCommand and checks its one frame byte by byte: the 0x4D
 * 0xFF header, a length byte, the command code, the payload and a closing checksum. OnlyFrame ties
 * every check to the matching Command code, so a builder that yields several frames or the wrong
 * code fails first.
 */
using System;
using System.Linq;
using System.Text;
using WBP_Home_A_BT.Enum;
using WBP_Home_A_BT.SendMessage;
using Xunit;

namespace WBPHomeABT.Tests
{
    public class CommandFrameTests
    {
        private static byte[] OnlyFrame(Connection.Class.Message message, Command command)
        {
            Assert.Equal((byte)command, message.CMD);
            return Assert.Single(message.Frames);
        }

        [Fact]
        public void EveryFrame_HasHeaderLengthCommandAndChecksum()
        {
            var messages = new (Connection.Class.Message Message, Command Command)[]
            {
                (ToCommand.userInfoRead(), Command.userInfoRead),
                (ToCommand.timeWrite(new DateTime(2026, 12, 13, 12, 34, 56)), Command.timeWrite),
                (ToCommand.timeRead(), Command.timeRead),
                (ToCommand.dataReadUsual(), Command.dataReadUsual),
                (ToCommand.dataReadDiagnostic(), Command.dataReadDiagnostic),
                (ToCommand.dataClearSelectMode(true, true), Command.dataClearSelectMode),
                (ToCommand.dataClearCurrentMode(), Command.dataClearCurrentMode),
                (ToCommand.userIDWrite("PATIENT01"), Command.userIDWrite),
                (ToCommand.deviceSNRead(), Command.deviceSNRead),
            };
            foreach (var (message, command) in messages)
            {
                var frame = OnlyFrame(message, command);
                // The length byte is the frame size less 3, so a 10-byte frame carries 7.
                Assert.Equal(new byte[] { 0x4D, 0xFF, (byte)(frame.Length - 3), (byte)command }, frame.Take(4));
                // Sum adds the bytes as ints, so the total cannot wrap before the modulo; the last
                // byte must equal that total mod 256, header included.
                Assert.Equal((byte)(frame.Take(frame.Length - 1).Sum(b => b) % 256), frame[^1]);
            }
        }

        [Fact]
        public void DataClearSelectMode_SetsOneBitPerMode()
        {
            // The second flag alone gives 0x01 and the first alone 0x02, so byte 4 holds both
            // bits: 0x03.
            Assert.Equal(0x01, OnlyFrame(ToCommand.dataClearSelectMode(false, true), Command.dataClearSelectMode)[4]);
            Assert.Equal(0x02, OnlyFrame(ToCommand.dataClearSelectMode(true, false), Command.dataClearSelectMode)[4]);
            Assert.Equal(0x03, OnlyFrame(ToCommand.dataClearSelectMode(true, true), Command.dataClearSelectMode)[4]);
        }

        [Fact]
        public void TimeWrite_SendsYearFrom2000ThenMonthDayHourMinuteSecond()
        {
            var frame = OnlyFrame(ToCommand.timeWrite(new DateTime(2026, 12, 13, 12, 34, 56)), Command.timeWrite);
            // Bytes 4 to 9 are the year less 2000 (26 here), then month, day, hour, minute and
            // second.
            Assert.Equal(new byte[] { 26, 12, 13, 12, 34, 56 }, frame.Skip(4).Take(6));
        }

        [Fact]
        public void UserIDWrite_CutsToElevenCharactersOrPadsWithZeros()
        {
            // The frame stays 27 bytes: the id starts at byte 5 and keeps 11 bytes, so 14
            // characters lose three, and bytes 16 to 25 stay zero before the checksum.
            var cut = OnlyFrame(ToCommand.userIDWrite("ABCDEFGHIJKLMN"), Command.userIDWrite);
            Assert.Equal(27, cut.Length);
            Assert.Equal("ABCDEFGHIJK", Encoding.ASCII.GetString(cut, 5, 11));
            Assert.All(cut.Skip(16).Take(10), b => Assert.Equal(0, b));

            var padded = OnlyFrame(ToCommand.userIDWrite("AB"), Command.userIDWrite);
            Assert.Equal(27, padded.Length);
            Assert.Equal("AB", Encoding.ASCII.GetString(padded, 5, 2));
            Assert.All(padded.Skip(7).Take(19), b => Assert.Equal(0, b));
        }
    }
}
