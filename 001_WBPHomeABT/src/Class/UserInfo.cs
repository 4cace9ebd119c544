/*
 * Groups one user's device settings and status: firmware version and date, user and memory limits,
 * AFib and nocturnal flags, model type, battery voltage, protocol and current mode.
 */
using System;
using WBP_Home_A_BT.Enum;

namespace WBP_Home_A_BT.Class
{
    public class UserInfo
    {
        public string UserID { get; set; }
        public string FMVersion { get; set; }
        public DateTimeOffset FMDate { get; set; }
        public int MaxUser {get; set;}
        public int MaxMemory { get; set; }
        public bool Diagnostic_Afib { get; set; }
        public bool Usual_Afib { get; set; }
        public bool Nocturmal_Mode { get; set; }
        public BPType BP_Type {get; set;}
        public float BatteryVoltage { get; set; }
        public string ProtocolID { get; set; }
        /// <summary>
        /// Besides usual and diagnostic, this can hold Others (0xff).
        /// </summary>
        public CurrentMode Current_Mode { get; set; }
        public int OffsetYear { get; set; }

    }
}
