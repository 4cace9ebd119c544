/*
 * Labels a reading's arrhythmia finding: none, PAD or AFIB.
 */
namespace WBP_Home_A_BT.Class
{
    /// <summary>
    /// 病患心律不整
    /// </summary>
    public enum ArrhythmiaEnum
    {
        noArr,
        PAD,
        AFIB
    }
}
