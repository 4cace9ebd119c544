/*
 * Names the action the device-discovery dialog reports back to its caller.
 */
namespace WBP_Home_A_BT_API_Demo
{
    public enum BLEAction
    {
        None = 0,
        Connect = 1,
        Disconnect = 2,
        Pair = 3,
        Unpair = 4,
    }
}
