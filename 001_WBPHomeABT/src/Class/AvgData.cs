/*
 * Holds one blood-pressure record with a timestamp, average systolic, diastolic and pulse values,
 * and three separate readings, each with an AF flag. It also carries enums for the record's kind,
 * time of day and error state. Nothing here computes the averages or checks the fields, so callers
 * set every property directly. Two enums have similar names: DateType picks normal, average,
 * morning or evening data, while DataType uses a separate set of none, all, usual, diagnostic, ABP
 * and memo.
 */
using System;

namespace WBP_Home_A_BT.Class
{
    public class AvgData
    {
        /// <summary>
        /// 數據傳輸時，為方便識別數據屬性為何情況，自定義<br/>
        /// Average  : 平均數據
        /// Morning  : 晨間數據	
        /// Evening  : 晚間數據
        /// </summary>
        public enum DateTypeEnum
        {
            /// <summary>
            /// 普通數據
            /// </summary>
            normal,
            /// <summary>
            /// 平均數據
            /// </summary>
            Average,
            /// <summary>
            /// 晨間數據	
            /// </summary>
            Morning,
            /// <summary>
            /// 晚間數據
            /// </summary>
            Evening
        }

        /// <summary>
        /// Nested inside AvgData, so it is a different type from the byte-based AMPM in the Enum
        /// namespace. A new AvgData starts with Ampm at none, its zero value.
        /// </summary>
        public enum AMPM { none, am, pm }
        public enum DayNightEnum { none, day, night }
        public enum DataTypeEnum { none, all, usual, diagnostic, ABP, memo }
        public enum ErrMsgEnum { 
            none, 
            SignalsIsTooWeak, 
            ErrorSignal, 
            NoPressureInTheCuff, 
            AbnormalResult, 
            LowBattery, 
            ManualStopMeasurement, 
            Busy, 
            /// <summary>
            /// 過去時間
            /// </summary>
            PastTime
        }

        /// <summary>
        /// 數據流水號
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 數據屬性
        /// </summary>
        public DateTypeEnum DateType { get; set; }

        public DateTimeOffset MeasureDateTime { get; set; }
        /// <summary>
        /// These averages are stored values only; nothing in this class derives them from Sys1 to
        /// Pulse3.
        /// </summary>
        public int SystoleAvg { get; set; }     /*收縮壓平均值*/
        public int DiastoleAvg { get; set; }    /*舒張壓平均值*/
        public int PulseAvg { get; set; }       /*脈搏平均值*/

        public int Sys1 { get; set; }
        public int Sys2 { get; set; }
        public int Sys3 { get; set; }
        public int Dia1 { get; set; }
        public int Dia2 { get; set; }
        public int Dia3 { get; set; }
        public int Pulse1 { get; set; }
        public int Pulse2 { get; set; }
        public int Pulse3 { get; set; }
        public bool AF1 { get; set; }
        public bool AF2 { get; set; }
        public bool AF3 { get; set; }
        public int Mam { get; set; }
        public int Comments { get; set; }       /*評語*/
        public ArrhythmiaEnum Arr { get; set; } /*心律不整*/
        public AMPM Ampm { get; set; }
        public DayNightEnum DayNight { get; set; }
        public DataTypeEnum DataType { get; set; }
        /// <summary>
        /// ErrMsg is an enum and Err is free text; nothing here keeps the two consistent.
        /// </summary>
        public ErrMsgEnum ErrMsg { get; set; }

        public int MAP { get; set; }
        public string Err { get; set; }
    }
}
