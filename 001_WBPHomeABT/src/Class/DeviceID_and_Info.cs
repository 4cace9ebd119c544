/*
 * Pairs a device ID and connection type with six error counters and a measurement count.
 */
using WBP_Home_A_BT.Enum;

namespace WBP_Home_A_BT.Class
{
    public class DeviceID_and_Info
    {
        public string ID { get; set; }
        public ConnectType ConnectType { get; set; }

        public int[] ErrorCount { get; set; } = new int[6];
        public int Mea_times { get; set; }
    }
}
