namespace WBP_Home_A_BT.Enum
{
    /// <summary>
    /// 指令集
    /// </summary>
    public enum Command : byte
    {
        /// <summary>
        /// 讀取通常模式資料
        /// </summary>
        dataReadUsual = 0x00,

        /// <summary>
        /// 讀取診斷模式資料
        /// </summary>
        dataReadDiagnostic = 0x01,

        /// <summary>
        /// 清除選擇模式資料
        /// </summary>
        dataClearSelectMode = 0x02,

        /// <summary>
        /// 清除目前模式資料
        /// </summary>
        dataClearCurrentMode = 0x03,

        /// <summary>
        /// 藍芽斷線
        /// </summary>
        bluetoothDisconnect = 0x04,

        /// <summary>
        /// 時間設定
        /// </summary>
        timeWrite = 0x05,

        /// <summary>
        /// 設定使用者ID
        /// </summary>
        userIDWrite = 0x06,

        /// <summary>
        /// 讀取時間
        /// </summary>
        timeRead = 0x0C,

        /// <summary>
        /// 讀取使用者資訊
        /// </summary>
        userInfoRead = 0x0D,

        /// <summary>
        /// ABP data read in the selected mode
        /// </summary>
        _0A_READ_ABP_DATA_SELECT_MODE = 0x0A,

        /// <summary>
        /// ABP data clear in the selected mode
        /// </summary>
        _0B_CLEAR_ABP_DATA_SELECT_MODE = 0x0B,

        /// <summary>
        /// ABP memo read
        /// </summary>
        _0E_READ_ABP_DATA_MEMO = 0x0E,

        /// <summary>
        /// Codes are explicit, so member order does not set them; 0x07 to 0x09 have no member.
        /// </summary>
        NACK = 0x91,

        /// <summary>
        /// 讀取機器序號
        /// </summary>
        deviceSNRead = 0x0F
    }

    /// <summary>
    /// 上下午指令集<br/>
    /// 0-24小時制<br/>
    /// 1-12小時制
    /// </summary>
    public enum AMPM : byte
    {
        /// <summary>
        /// Byte-backed and separate from AvgData.AMPM, which hides this one inside that class.
        /// </summary>
        o24 = 0,
        o12 = 1
    }

    /// <summary>
    /// 血壓計連線型態<br/>
    /// 0x55 - 僅USB傳輸<br/>
    /// 0x42 - USB藍芽並行傳輸<br/>
    /// </summary>
    public enum ConnectType : byte
    {
        /// <summary>
        /// 0x55 - 僅USB傳輸
        /// </summary>
        USBOnly = 0x55,

        /// <summary>
        /// 0x42 - USB藍芽並行傳輸
        /// </summary>
        BothOfUSBAndBT = 0x42
    }

    /// <summary>
    /// 血壓計自動測比模式
    /// </summary>
    public enum BPType
    {
        /// <summary>
        /// Implicit values 0 and 1, so reordering the members changes them.
        /// </summary>
        WBPHome,
        WBPHomeA
    }

    /// <summary>
    /// 血壓測量模式<br/>
    /// 0x00 - 平常模式<br/>
    /// 0x01 - 診間模式<br/>
    /// </summary>
    public enum CurrentMode
    {
        /// <summary>
        /// Others is 0xff; any other raw value still casts, to an unnamed member.
        /// </summary>
        UsualMode = 0x00,
        DiagnosticMode = 0x01,
        Others = 0xff
    }

    /// <summary>
    /// ABPM設定<br/>
    /// 1 - Start by SW<br/>
    /// 2 - Start by Timing<br/>
    /// </summary>
    public enum ABPM
    {
        /// <summary>
        /// Numbering starts at 1, so default(ABPM) matches no member.
        /// </summary>
        ABPM1 = 1,
        ABPM2 = 2
    }
}
