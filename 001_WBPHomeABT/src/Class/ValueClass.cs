using System;
using WBP_Home_A_BT.Enum;

namespace WBP_Home_A_BT.Class
{
    public class Progress_Data
    {
        /// <summary>
        /// 總共量測數量
        /// </summary>
        public int Total { get; set; }
        /// <summary>
        /// 接收回來的數量
        /// </summary>
        public int Receive { get; set; }
    }

    /// <summary>
    /// Holds one decoded reading or one diagnostic summary row. A MeasureDateTime of MinValue marks
    /// an empty slot.
    /// </summary>
    public class Data
    {
        #region Enum
        public enum DateTypeEnum
        {
            /// <summary>
            /// This is the default for single readings. The other three values mark diagnostic
            /// average, morning and evening rows.
            /// </summary>
            normal,
            Average,
            Morning,
            Evening
        }
        /// <summary>
        /// Stays none unless the record flags AM or PM.
        /// </summary>
        public enum AMPM
        {
            none,
            am,
            pm
        }

        public enum DayNightEnum
        {
            none,
            day,
            night
        }
        /// <summary>
        /// Readings are tagged usual or diagnostic from record flag bits. Summary rows are always
        /// diagnostic.
        /// </summary>
        public enum DataTypeEnum
        {
            none,
            all,//取所有
            usual,//平常資料
            diagnostic,//診斷模式
            ABP,//24hrs
            memo
        }
        public enum ErrMsgEnum
        {
            none = 0x00,
            SignalsIsTooWeak = 0x01,
            ErrorSignal = 0x02,
            NoPressureInTheCuff = 0x03,
            AbnormalResult = 0x04,
            LowBattery = 0x05,
            ManualStopMeasurement = 0x06,
            Busy = 0x07,
            PastTime = 0x08
        }
        #endregion

        /// <summary>
        /// 時間用
        /// </summary>
        public DateTypeEnum DateType { get; set; }
        public int ID { get; set; }
        /// <summary>
        /// 年月日時分時間 
        /// </summary>
        public DateTimeOffset MeasureDateTime { get; set; }
        /// <summary>
        /// 收縮壓Systolic
        /// </summary>
        public int Systole { get; set; }
        /// <summary>
        /// diastolic 舒張壓
        /// </summary>
        public int Diastole { get; set; }
        /// <summary>
        /// 心跳 Pulse
        /// </summary>
        public int Pulse { get; set; }
        /// <summary>
        /// mean arterial pressure
        /// </summary>
        public int Mam { get; set; }
        /// <summary>
        /// 註釋
        /// </summary>
        public int Comments { get; set; }
        /// <summary>
        /// 心律不整類型 沒有 跟 AFIB 兩種
        /// </summary>
        public ArrhythmiaEnum Arr { get; set; }
        /// <summary>
        /// PM or AM
        /// </summary>
        public AMPM Ampm { get; set; }
        /// <summary>
        /// 專為白天與晚上平均數要用的屬性
        /// </summary>
        public DayNightEnum DayNight { get; set; }

        /// <summary>
        /// 資料類型
        /// </summary>
        public DataTypeEnum DataType { get; set; }

        #region Err
        public ErrMsgEnum ErrMsg { get; set; }
        public int MAP { get; set; }

        public string Err { get; set; }
        #endregion
    }
}
