using System.Collections.Generic;

namespace WBP_Home_A_BT.Class {
    /// <summary>
    /// 這個Class存放夜間的BP
    /// </summary>
    public class NocturnalData
    {
        /// <summary>
        /// 夜間量測次數
        /// </summary>
        public int Times { get; set; }
        /// <summary>
        /// 開始夜間的時間
        /// </summary>
        public int StartYear { get; set; }
        /// <summary>
        /// Together with StartYear, these give the start time to the hour; there is no minute
        /// field.
        /// </summary>
        public int StartMonth { get; set; }
        public int StartDay { get; set; }
        public int StartHour { get; set; }
        /// <summary>
        /// 每次進來的資料
        /// </summary>
        public List<Data> data { get; set; }
    }
    /// <summary>
    /// 1014 獲取24筆平常資料使用
    /// </summary>
    public class UsualDataWithEachMeasurements
    {
        /// <summary>
        /// 模式
        /// </summary>
        public int Mode { get; set; }
        /// <summary>
        /// 歷史資料筆數 -  1014存在五個bit
        /// </summary>
        public int History_Data_Number { get; set; }
        /// <summary>
        /// 平常的資料存放在此
        /// </summary>
        public List<AvgData> MData { get; set; }
    }
}
