/*
 * Dialog that lists nearby BLE devices found by the static Connection.BLE_Scanner, with the scan
 * set up for the name "WatchBP Home". Scanner events add or remove list lines of the form "Name --
 * Address in hex -- Id". Pressing the button stores the chosen Id, sets the action to Connect and
 * closes the dialog. The caller reads BLE_ID and BLEAction after ShowDialog returns. OnClosed
 * stops the scan and detaches the handlers, because the scanner is static and would otherwise keep
 * referencing this closed window.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WBP_Home_A_BT;

namespace WBP_Home_A_BT_API_Demo
{
    public partial class Window_BluetoothDiscover : Window
    {
        private delegate void DoActionHandler(ListBox lb, Action action);

        public string BLE_ID { get; set; }
        public BLEAction BLEAction { get; set; }
        public Window_BluetoothDiscover()
        {
            InitializeComponent();
            Connection.BLE_Scanner.InitScan(new System.Collections.Generic.List<string>() { "WatchBP Home" }, 500);

            // Handlers attach to static scanner events; OnClosed detaches them and stops the scan.
            Connection.BLE_Scanner.DeviceAdded += OnDeviceAdded;
            Connection.BLE_Scanner.DeviceRemoved += OnDeviceRemoved;
            Connection.BLE_Scanner.SignalStrengthUpdated += DeviceWatcher_SignalStrengthUpdated;
            Connection.BLE_Scanner.StartScan();
        }

        protected override void OnClosed(EventArgs e)
        {
            Connection.BLE_Scanner.StopScan();
            Connection.BLE_Scanner.DeviceAdded -= OnDeviceAdded;
            Connection.BLE_Scanner.DeviceRemoved -= OnDeviceRemoved;
            Connection.BLE_Scanner.SignalStrengthUpdated -= DeviceWatcher_SignalStrengthUpdated;
            base.OnClosed(e);
        }

        private void DeviceWatcher_SignalStrengthUpdated(object sender, System.Collections.Generic.Dictionary<ulong, int> e)
        {

        }

        private void OnDeviceRemoved(object sender, Connection.Class.GATT.DeviceRemovedEventArgs e)
        {
            UpdateUI(listBox1, () =>
            {
                for (int i = 0; i < listBox1.Items.Count; i++)
                {
                    // Removes the first line whose text contains the device Id. The break stops
                    // the loop right after removal, so the shifted indexes are never used.
                    if (listBox1.Items[i].ToString().Contains(e.Device.Id))
                    {
                        listBox1.Items.Remove(listBox1.Items[i]);
                        break;
                    }
                }
            });
            
        }

        private void OnDeviceAdded(object sender, Connection.Class.GATT.DeviceAddedEventArgs e)
        {
            UpdateUI(listBox1, () =>
            {
                listBox1.Items.Add(string.Format("{0} -- {1:X} -- {2}", e.Device.Name, e.Device.Address, e.Device.Id));
            });
        }

        public static void UpdateUI(ListBox tb, Action action)
        {
            // Invoke runs the action on the list box's UI thread and waits for it. Both scanner
            // handlers change Items only through this method.
            tb.Dispatcher.Invoke(action);
        }
        private void Button1_Click(object sender, EventArgs e)
        {
            if (listBox1.SelectedItem == null) return;

            // Takes the last " -- " segment as the Id. For example, "Name -- 1A2B -- abc" gives
            // "abc", so this only works while the Id itself contains no " -- ".
            BLE_ID = listBox1.SelectedItem.ToString().Split(new string[] { " -- " }, StringSplitOptions.RemoveEmptyEntries).Last();
            BLEAction = BLEAction.Connect;

            this.Close();
        }

    }
}
