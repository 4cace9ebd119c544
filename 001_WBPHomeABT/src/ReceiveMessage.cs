/*
 * Decodes a reply frame, already checksum-checked by its callers, into a Command whose Data holds
 * blood-pressure records, user info, device time or a serial number. The command comes from the
 * low nibble of byte 3 because the high nibble carries upper bits of the frame length. Usual and
 * diagnostic records share one 7-byte packing with date fields spread bit-wise over four bytes.
 * Decoding user info stores the device's year offset in a static field that later record decodes
 * add to the year, so user info must be read first, and the value is shared by every connection.
 */
using Connection;
using Connection.Class;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WBP_Home_A_BT.Class;
using WBP_Home_A_BT.Decode;
using WBP_Home_A_BT.Enum;

namespace WBP_Home_A_BT
{
    public class ReceiveMessage
    {
        #region Property
        /// <summary>
        /// Set only when a userInfoRead reply is decoded; until then record reads get no year
        /// offset.
        /// </summary>
        private static int OffSetYear;
        #endregion

        #region Method
        /// <summary>
        /// Resolve the message, return the content as command.
        /// </summary>
        public static Connection.Class.Command Resolve(byte[] message)
        {

            // The message must hold at least four bytes; byte 3 carries the command in its low
            // four bits.
            var command = new Connection.Class.Command()
            {
                Device = message[1],
                CMD = (byte)(message[3] & 0x0F)
            };
            // A serial-number reply is recognized by the whole command byte followed by a zero
            // byte.
            if (message[3] == (byte)Enum.Command.deviceSNRead && message.Length > 4 && message[4] == 0x00)
                command.CMD = (byte)Enum.Command.deviceSNRead;
            // A NACK is only recognized when the whole frame is five bytes long.
            if (message[3] == (byte)Enum.Command.NACK && message.Length == 5)
            {
                command.CMD = (byte)Enum.Command.NACK;
            }
            int i;
            BitArray bitArray;
            StringBuilder stringBuilder;
            int dataCount,startIndex;
            List<Data> datas;
            List<Data> dataDiag;
            UserInfo info;
            string[] protocolID;
            DateTime dateTime;
            string strSN;
            int idx;
            Enum.Command cmd = (Enum.Command)command.CMD;
            switch (cmd)
            {
                case Enum.Command.dataReadUsual:
                    #region Lable
                    dataCount = 0;
                    // Usual records start at byte 32 and take 7 bytes each; the count comes from
                    // byte 6.
                    startIndex = 32;
                    datas = new List<Data>();

                    if (message.Length <= 6)
                    {
                        command.Data = datas;
                        break;
                    }

                    dataCount = message[6];
                    // The count is capped by the whole records the frame holds: with 60 bytes, (60
                    // - 32) / 7 allows at most 4.
                    if (dataCount > (message.Length - startIndex) / 7)
                    {
                        dataCount = (message.Length - startIndex) / 7;
                    }

                    if (dataCount > 0)
                    {
                        for (i = 0; i < dataCount; i++)
                        {
                            datas.Add(DecodeUsualModeData(message, startIndex + (7 * i), OffSetYear));
                        }
                    }
                    command.Data = datas;
                    #endregion
                    break;
                case Enum.Command.dataReadDiagnostic: 

                    startIndex = 32;
                    dataDiag = new List<Data>();

                    if (message.Length <= 7)
                    {
                        command.Data = dataDiag;
                        break;
                    }

                    // The count is only tested for being nonzero, since the diagnostic layout has
                    // a fixed number of slots.
                    dataCount = message[7];
                    if (dataCount > 0 && message.Length > 24)
                    {

                        byte[] DiagBits = new byte[message.Length - 24];
                        // The payload from byte 24 onward goes to ParseDiagData; if it is too
                        // short, that method leaves the list empty.
                        Array.Copy(message, 24, DiagBits, 0, message.Length - 24);

                        ParseDiagData(DiagBits, out dataDiag, OffSetYear);
                    }
                    command.Data = dataDiag;
                    break;
                case Enum.Command.userInfoRead:
                // Bytes up to index 60 are read below, so shorter frames leave Data unset.
                if (message.Length <= 60)
                    break;
                info = new UserInfo();
                stringBuilder = new StringBuilder(30);
                // The user ID is the 11 bytes at 5 to 15; NUL padding becomes spaces and is
                // trimmed from the end.
                for (i = 5; i < 16; i++)
                {
                    stringBuilder.Append((char)message[i]);
                }
                info.UserID = stringBuilder.ToString().Replace('\0', ' ').TrimEnd();
                stringBuilder.Clear();
                for (i = 47; i < 50; i++)
                {
                    stringBuilder.Append((char)message[i]);
                }
                info.FMVersion = stringBuilder.ToString().Replace('\0', ' ').TrimEnd();
                info.FMDate = new DateTime(2000 + message[50], message[51], message[52]);

                info.MaxUser = message[53];
                info.MaxMemory = message[54];
                // BitArray index 0 is the least significant bit of byte 55, so bit 0 picks the
                // device type and bits 1 to 3 the feature flags.
                bitArray = new BitArray(new byte[] { message[55] });
                info.Diagnostic_Afib = bitArray[3];
                info.Usual_Afib = bitArray[2];
                info.Nocturmal_Mode = bitArray[1];
                if (bitArray[0])
                    info.BP_Type = BPType.WBPHomeA;
                else
                    info.BP_Type = BPType.WBPHome;
                // Voltage arrives in tenths, so 37 gives 3.7.
                info.BatteryVoltage = (float)(message[56] / 10.0);
                // Values under 10 are raised by 10 so the two-digit form below starts with 1; this
                // also changes the caller's array.
                if (message[57] < 10)
                {
                    message[57] += 10;
                }
                // Byte 57's two decimal digits become major and minor and byte 58 the patch, so 14
                // and 2 give "V1.4.2".
                info.ProtocolID = string.Format("V{0}.{1}.{2}", message[57].ToString("D2")[0], message[57].ToString("D2")[1], message[58]);
                protocolID = info.ProtocolID.Trim('V').Split('.');
                // Weighted as major*1000 + minor*100 + patch: "V1.4.2" gives 1402 and takes the
                // offset from byte 59, while "V1.0.13" gives exactly 1013 and uses 0.
                if (int.Parse(protocolID[0]) * 1000 + int.Parse(protocolID[1]) * 100 + int.Parse(protocolID[2]) > 1013)
                {
                    info.OffsetYear = message[59];
                }
                else
                {
                    info.OffsetYear = 0;
                }
                // Kept statically so later dataReadUsual and dataReadDiagnostic replies add it to
                // their years.
                OffSetYear = info.OffsetYear;

                if (message[60] == 0)
                    info.Current_Mode = CurrentMode.UsualMode;
                else if (message[60] == 1)
                    info.Current_Mode = CurrentMode.DiagnosticMode;
                else
                    info.Current_Mode = CurrentMode.Others;
                command.Data = info;
                break;
                case Enum.Command.timeRead:
                    // Needs bytes 5 to 10: year since 2000, month, day, hour, minute, second; no
                    // year offset is applied here.
                    if (message.Length <= 10)
                        break;
                    dateTime = new DateTime(2000 + message[5], message[6], message[7], message[8], message[9], message[10]);
                    command.Data = dateTime;
                    break;
                case Enum.Command.deviceSNRead:
                    strSN = string.Empty;
                    idx = 0;
                    // Reads at most 20 bytes, from 5 to 24, stopping at the first zero byte or the
                    // frame end; a leading zero gives an empty serial.
                    for (i = 5; i <= 24 && i < message.Length; i++)
                    {
                        if (message[i] == 0) { break; }
                        idx += 1;
                    }
                    if (idx > 0)
                        strSN = Encoding.ASCII.GetString(message, 5, idx); 
                    command.Data = strSN;
                    break;
                // These replies carry nothing to decode, so Data stays unset.
                case Enum.Command.dataClearSelectMode:
                    break;
                case Enum.Command.dataClearCurrentMode:
                    break;
                case Enum.Command.bluetoothDisconnect:
                    break;
                case Enum.Command.timeWrite:
                    break;
                case Enum.Command.userIDWrite:
                    break;
                case Enum.Command._0A_READ_ABP_DATA_SELECT_MODE:
                    break;
                case Enum.Command._0B_CLEAR_ABP_DATA_SELECT_MODE:
                    break;
                case Enum.Command._0E_READ_ABP_DATA_MEMO:
                    break;
                case Enum.Command.NACK:
                    break;
                default:
                    break;
            }

            return command;
        }
        /// <summary>
        /// 解析診斷資料
        /// </summary>
        /// <param name="dataAry"></param>
        /// <param name="diagData"></param>
        /// <param name="OffSetYear"></param>
        /// <returns></returns>
        #region 解析診斷資料
        internal static bool ParseDiagData(byte[] dataAry, out List<Data> diagData, int OffSetYear = 0)
        {
            diagData = new List<Data>();
            Data dataT;
            int i, idx = 56;
            // 56 dated records plus average, morning and evening summaries fill 59 seven-byte
            // slots from index 1, so the highest index read is 3 + 7 * 58 = 409; under 410 bytes
            // it returns false with an empty list.
            if (dataAry.Length < 4 + 7 * (idx + 2))
            {
                return false;
            }
            for (i = 0; i < idx; i++)
            {
                // Slot i holds systolic, diastolic and pulse at 1 + 7i to 3 + 7i, then four packed
                // bytes for date and flags.
                dataT = new Data
                {
                    Systole = dataAry[1 + 7 * i],
                    Diastole = dataAry[2 + 7 * i],
                    Pulse = dataAry[3 + 7 * i]
                };

                string byte4, byte5, byte6, byte7;
                // Each packed byte becomes eight characters, most significant bit first, so bits
                // are picked by string index.
                byte4 = FormatTransfer.To8bit(FormatTransfer.ByteToString(dataAry[4 + 7 * i]));
                byte5 = FormatTransfer.To8bit(FormatTransfer.ByteToString(dataAry[5 + 7 * i]));
                byte6 = FormatTransfer.To8bit(FormatTransfer.ByteToString(dataAry[6 + 7 * i]));
                byte7 = FormatTransfer.To8bit(FormatTransfer.ByteToString(dataAry[7 + 7 * i]));

                string yearbit = string.Empty;
                // The year is five bits: the top bit of the fourth packed byte, then the high
                // nibble of the first; "0" and "0101" give 5, and with an offset of 3 the text is
                // "2008".
                yearbit += byte7[0];
                for (int j = 0; j < 4; j++)
                {
                    yearbit += byte4[j];
                 
                }

                int year = Convert.ToByte(yearbit, 2);
                string sYear = string.Format("20{0:00}", year+OffSetYear);
               
                // Month is the low nibble of the first packed byte; day is the top five bits of
                // the second.
                string month = string.Empty;
                for (int j = 4; j < 8; j++)
                {
                    month += byte4[j];
                }
                string sMonth = Convert.ToByte(month, 2).ToString();

                string day = string.Empty;
                for (int j = 0; j < 5; j++)
                {
                    day += byte5[j];
                }
                string sDay = Convert.ToByte(day, 2).ToString();

                // Hour joins the low three bits of the second packed byte with the top two of the
                // third; the third's remaining six bits are the minute.
                string hour = string.Empty;
                for (int j = 5; j < 8; j++)
                {
                    hour += byte5[j];
                }
                for (int j = 0; j < 2; j++)
                {
                    hour += byte6[j];
                }
                int sHour = Convert.ToByte(hour, 2) ;
                
                string min = string.Empty;
                for (int j = 2; j < 8; j++)
                {
                    min += byte6[j];
                }
                int sMin = Convert.ToByte(min, 2) ;
                // Month and day both zero mark an empty slot, which gets MinValue instead of a
                // date.
                if (sMonth == "0" && sDay == "0")
                {
                    dataT.MeasureDateTime = DateTimeOffset.MinValue;
                }
                else
                {
                    // A combination that is not a real date, such as month 13, makes this
                    // constructor throw and ends the whole parse.
                    dataT.MeasureDateTime = new DateTimeOffset(int.Parse(sYear), int.Parse(sMonth), int.Parse(sDay), sHour, sMin, 0, DateTimeOffset.Now.Offset);
                }

                // The least significant bit of the fourth packed byte flags AFIB.
                if (byte7[7] != '0')
                    dataT.Arr = ArrhythmiaEnum.AFIB;
                else
                    dataT.Arr = ArrhythmiaEnum.noArr;

                // Bit 2 marks AM and bit 1 PM; AM wins when both are set, and neither leaves Ampm
                // at none.
                if (byte7[5] != '0')
                    dataT.Ampm = Data.AMPM.am;
                else if (byte7[6] != '0')
                    dataT.Ampm = Data.AMPM.pm;


                dataT.DataType = Data.DataTypeEnum.diagnostic;
                diagData.Add(dataT);
            }

            //Average
            dataT = new Data
            {
                Systole = dataAry[1 + 7 * i],
                Diastole = dataAry[2 + 7 * i],
                Pulse = dataAry[3 + 7 * i],
                DateType = Data.DateTypeEnum.Average,
                DataType = Data.DataTypeEnum.diagnostic
            };
            // After the loop i is 56, so the average is slot 56 and morning and evening follow in
            // 57 and 58; these summaries carry no date.
            diagData.Add(dataT);

            //週早上
            dataT = new Data
            {
                Systole = dataAry[1 + 7 * (i + 1)],
                Diastole = dataAry[2 + 7 * (i + 1)],
                Pulse = dataAry[3 + 7 * (i + 1)],
                DateType = Data.DateTypeEnum.Morning,
                DataType = Data.DataTypeEnum.diagnostic
            };
            diagData.Add(dataT);

            //週晚上
            dataT = new Data
            {
                Systole = dataAry[1 + 7 * (i + 2)],
                Diastole = dataAry[2 + 7 * (i + 2)],
                Pulse = dataAry[3 + 7 * (i + 2)],
                DateType = Data.DateTypeEnum.Evening,
                DataType = Data.DataTypeEnum.diagnostic
            };
          
            // Only the evening summary is tested; when all zero it gets MinValue as its time.
            if (dataT.Systole == 0 && dataT.Diastole == 0 && dataT.Pulse == 0)
            {
                dataT.MeasureDateTime = DateTimeOffset.MinValue;
            }
         

            diagData.Add(dataT);

            return true;
        }
        #endregion
        /// <summary>
        /// 解析平常資料的單筆資料
        /// </summary>
        /// <param name="dataAry">判斷的byte陣列</param>
        /// <param name="offset">每次offset的開始</param>
        /// <param name="OffSetYear">年份從2000年開始找20XX</param>
        /// <returns></returns>
        #region 解析平常資料
        static Data DecodeUsualModeData(byte[] dataAry, int offset, int OffSetYear = 0)
        {
            // Unlike ParseDiagData, offset points straight at the systolic byte and no length is
            // checked; the date bits use the same packing.
            var dataT = new Data
            {
                Systole = dataAry[offset],
                Diastole = dataAry[offset + 1],
                Pulse = dataAry[offset + 2]
            };
            string byte4, byte5, byte6, byte7;
            byte4 = FormatTransfer.To8bit(FormatTransfer.ByteToString(dataAry[offset + 3]));
            byte5 = FormatTransfer.To8bit(FormatTransfer.ByteToString(dataAry[offset + 4]));
            byte6 = FormatTransfer.To8bit(FormatTransfer.ByteToString(dataAry[offset + 5]));
            byte7 = FormatTransfer.To8bit(FormatTransfer.ByteToString(dataAry[offset + 6]));
  
            string yearbit = string.Empty;
            yearbit += byte7[0];
            for (int j = 0; j < 4; j++)
            {
                yearbit += byte4[j];
            }
          
            int year = Convert.ToByte(yearbit, 2);
            string sYear = string.Format("20{0:00}", year + OffSetYear);

            string month = string.Empty;
            for (int j = 4; j < 8; j++)
            {
                month += byte4[j];
            }
            int sMonth = Convert.ToByte(month, 2);

            string day = string.Empty;
            for (int j = 0; j < 5; j++)
            {
                day += byte5[j];
            }
            int sDay = Convert.ToByte(day, 2);

            string hour = string.Empty;
            for (int j = 5; j < 8; j++)
            {
                hour += byte5[j];
            }
            for (int j = 0; j < 2; j++)
            {
                hour += byte6[j];
            }
            int sHour = Convert.ToByte(hour, 2);


            string minute = string.Empty;
            for (int j = 2; j < 8; j++)
            {
                minute += byte6[j];
            }
                        int sMinute = Convert.ToByte(minute, 2);
            if (sMonth == 0 && sDay == 0)
            {
                dataT.MeasureDateTime = DateTimeOffset.MinValue;
            }
            else
            {
                dataT.MeasureDateTime = new DateTimeOffset(int.Parse(sYear), sMonth, sDay, sHour, sMinute, 0, DateTimeOffset.Now.Offset);
            }

            if (byte7[7] != '0')
                dataT.Arr = ArrhythmiaEnum.AFIB;
            else
                dataT.Arr = ArrhythmiaEnum.noArr;

            // Bit 5 of the fourth packed byte marks a usual record and bit 4 a diagnostic one;
            // diagnostic wins when both are set, and neither leaves none.
            if (byte7[2] != '0')
                dataT.DataType = Data.DataTypeEnum.usual;
            if (byte7[3] != '0')
                dataT.DataType = Data.DataTypeEnum.diagnostic;

            return dataT;
        }
        #endregion
        /// <summary>
        /// 0與負數為False，大於0為True
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static bool bitToBoolean(int input)
        {
            if (input > 0)
                return true;
            else
                return false;
        }
        #endregion
    }
}
