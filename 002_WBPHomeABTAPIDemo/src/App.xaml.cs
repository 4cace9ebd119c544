using System.Windows;

namespace WBP_Home_A_BT_API_Demo
{
    public partial class App : Application
    {
    }
}
