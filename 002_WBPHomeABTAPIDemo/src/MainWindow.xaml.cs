/*
 * Main window of a demo that drives a blood pressure monitor over Bluetooth LE through the
 * WBP_Home_A_BT library. Button2_Click takes the key text, builds the shared static `home`
 * instance, starts its device watcher and enables the BLE button. Button_BLE_Click opens the
 * discovery dialog and, when it returns Connect, rebuilds `home` and connects to the chosen device
 * ID. The library's connect and disconnect callbacks toggle the BLE and Send buttons, so commands
 * can only be sent while connected. Button_Send_Click maps the combo selection to one device
 * command, checks the reply and prints a text report into richTextBox1.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Connection;
using WBP_Home_A_BT;

namespace WBP_Home_A_BT_API_Demo
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Static, so it is shared by every MainWindow instance. It stays null until Button2_Click
        /// runs and is replaced on each BLE connect.
        /// </summary>
        private static WBP_Home_A_BT.WBP_Home_A_BT home;
        /// <summary>
        /// Set once in Button2_Click and reused when Button_BLE_Click builds a new `home`, so later
        /// connections keep the same key.
        /// </summary>
        private string key = "";
        public MainWindow()
        {
            this.Closing += new System.ComponentModel.CancelEventHandler(Form_Closing);
            InitializeComponent();

            // The title pairs this executable's assembly version with the library's file version.
            // That is read from the DLL's file metadata, not from its assembly name.
            var entryAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            var assembly = System.Reflection.Assembly.GetAssembly(typeof(WBP_Home_A_BT.WBP_Home_A_BT));
            var version = System.Diagnostics.FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion;
            this.Title = $"{entryAssembly.GetName().Name} v{entryAssembly.GetName().Version}           {assembly.GetName().Name}  v{version}";

        }
        private void Form_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// Resets the UI to the disconnected state: no device path shown, BLE button enabled, Send
        /// disabled. Dispatcher.Invoke runs the change on the UI thread and is also used when the
        /// call already comes from it (Send case 9 and Button_BLE_Click). Any exception from the
        /// invoke or the lambda is swallowed.
        /// </summary>
        private void Home_OnDisConnected()
        {
            try
            {
                this.Dispatcher.Invoke(new Action(() => { Label_DevicePath.Content = ""; button_BLE.IsEnabled = true; button_Send.IsEnabled = false; }));
            }
            catch { }
        }

        /// <summary>
        /// Mirror of Home_OnDisConnected for the connected state, showing home.DevicePath. Unlike
        /// the disconnect handler it has no try/catch, so errors here reach the caller.
        /// </summary>
        private void Home_OnConnected()
        {
            this.Dispatcher.Invoke(new Action(() => { Label_DevicePath.Content = home.DevicePath; button_BLE.IsEnabled = false; button_Send.IsEnabled = true; }));
        }

        /// <summary>
        /// Each case sends one command, then checks the reply in a fixed order: a NACK command code
        /// first, then isReceived, and only then casts callback.Data to the type that command
        /// returns. Cases using SendMessage call it directly on the UI thread, so the window stops
        /// responding until the call returns. The SendMessageAsync cases await instead.
        /// </summary>
        private async void Button_Send_Click(object sender, EventArgs e)
        {
            StringBuilder sb = new StringBuilder();

            // Case numbers must stay in step with the order of comboBox1's items. An index with no
            // case, including -1 when nothing is selected, falls to default, and the output box is
            // then set to an empty string.
            switch (comboBox1.SelectedIndex)
            {
                case 0://UserId Read
                    // `result` is declared here and reused by the later cases, because all
                    // sections of a switch share one scope.
                    var result = await home.SendMessageAsync(WBP_Home_A_BT.SendMessage.ToCommand.userInfoRead());
                    if (result.callback.CMD == (byte)WBP_Home_A_BT.Enum.Command.NACK)
                    {
                        sb.Append("NACK");
                        break;
                    }
                    if (!result.isReceived)
                    {
                        sb.Append("No call back,Please try again");
                        break;
                    }
                    // The user ID is also copied into textBox_NewID, so case 7 can write back an
                    // edited version of it.
                    WBP_Home_A_BT.Class.UserInfo Info = (WBP_Home_A_BT.Class.UserInfo)result.callback.Data;
                    GlobalFunction.PrintAllProperties(Info, ref sb);
                    textBox_NewID.Text = Info.UserID;
                    break;
                case 1://Time Write
                    // Sends the PC's local time (DateTime.Now), not UTC.
                    result = home.SendMessage(WBP_Home_A_BT.SendMessage.ToCommand.timeWrite(DateTime.Now));
                    if (result.callback.CMD == (byte)WBP_Home_A_BT.Enum.Command.NACK)
                    {
                        sb.Append("NACK");
                        break;
                    }
                    if (!result.isReceived)
                    {
                        sb.Append("No call back,Please try again");
                        break;
                    }
                    sb.Append("Time had been sync");
                    break;
                case 2://Time Read
                    result = home.SendMessage(WBP_Home_A_BT.SendMessage.ToCommand.timeRead());
                    if (result.callback.CMD == (byte)WBP_Home_A_BT.Enum.Command.NACK)
                    {
                        sb.Append("NACK");
                        break;
                    }
                    if (!result.isReceived)
                    {
                        sb.Append("No call back,Please try again");
                        break;
                    }
                    DateTime ReadDateTime = (DateTime)result.callback.Data;
                    sb.Append(ReadDateTime.ToString("yyyy-MM-dd HH:mm:ss"));
                    break;
                case 3://Usual Data Read
                    // OverrideCursor puts a wait cursor on the whole application during the long
                    // read. Setting it back to null restores the normal cursors.
                    Mouse.OverrideCursor = Cursors.Wait;
                    result = await home.SendMessageAsync(WBP_Home_A_BT.SendMessage.ToCommand.dataReadUsual());
                    Mouse.OverrideCursor = null;
                    if (result.callback.CMD == (byte)WBP_Home_A_BT.Enum.Command.NACK)
                    {
                        sb.Append("NACK");
                        break;
                    }
                    if (!result.isReceived)
                    {
                        sb.Append("No call back,Please try again");
                        break;
                    }
                    // Each row is tab-separated: index, date (yyyy-MM-dd), time (HH:mm:ss), then
                    // systole, diastole, pulse and Arr. The header's leading tabs skip the three
                    // index, date and time columns so the labels line up over the readings.
                    var usualdataList = (System.Collections.Generic.List<WBP_Home_A_BT.Class.Data>)result.callback.Data;
                    if (usualdataList.Count > 0)
                    {
                        // Add header
                        sb.Append("\t\t\t");
                        sb.Append($"\tSys\tDia\tHr\tArr");
                        sb.Append("\r\n");
                        // Add Contents
                        for (int i = 0; i < usualdataList.Count; i++)
                        {
                            sb.Append($"{i.ToString()}" + $"\t{usualdataList[i].MeasureDateTime.ToString("yyyy-MM-dd")}" + $"\t{usualdataList[i].MeasureDateTime.ToString("HH:mm:ss")}");
                            sb.Append($"\t{usualdataList[i].Systole.ToString()}" + $"\t{usualdataList[i].Diastole.ToString()}" + $"\t{usualdataList[i].Pulse.ToString()}" + $"\t{usualdataList[i].Arr.ToString()}");
                            sb.Append("\r\n");
                        }
                    }
                    else
                    {
                        sb.Append($"No Casual Data");
                    }
                    break;
                case 4://Diagnostic Data Read
                    Mouse.OverrideCursor = Cursors.Wait;
                    result = await home.SendMessageAsync(WBP_Home_A_BT.SendMessage.ToCommand.dataReadDiagnostic());
                    Mouse.OverrideCursor = null;
                    if (result.callback.CMD == (byte)WBP_Home_A_BT.Enum.Command.NACK)
                    {
                        sb.Append("NACK");
                        break;
                    }
                    if (!result.isReceived)
                    {
                        sb.Append("No call back,Please try again");
                        break;
                    }
                    var diagdataList = (System.Collections.Generic.List<WBP_Home_A_BT.Class.Data>)result.callback.Data;
                    // The last three entries are treated as averages, so at least three are
                    // needed. For example, with Count 5, entries 0 and 1 are printed as readings
                    // and entries 2, 3 and 4 as average rows. With Count exactly 3, only the
                    // average rows appear. With fewer than 3, "No Diagnostic Data" is shown.
                    if (diagdataList.Count >= 3)
                    {
                        // Add header
                        sb.Append("\t\t\t");
                        sb.Append($"\tSys\tDia\tHr\tArr");
                        sb.Append("\r\n");
                        // Add Contents
                        for (int i = 0; i < diagdataList.Count - 3; i++)
                        {
                            // Readings whose Systole is 0 are skipped, but `i` is still printed
                            // for the others, so the row numbers can have gaps.
                            if (diagdataList[i].Systole > 0)
                            {
                                sb.Append($"{i.ToString()}" + $"\t{diagdataList[i].MeasureDateTime.ToString("yyyy-MM-dd")}" + $"\t{diagdataList[i].MeasureDateTime.ToString("HH:mm:ss")}");
                                sb.Append($"\t{diagdataList[i].Systole.ToString()}" + $"\t{diagdataList[i].Diastole.ToString()}" + $"\t{diagdataList[i].Pulse.ToString()}" + $"\t{diagdataList[i].Arr.ToString()}");
                                sb.Append("\r\n");
                            }
                        }
                        for (int i = diagdataList.Count - 3; i < diagdataList.Count; i++)
                        {
                            // Average rows show "average" and the DateType where the date and time
                            // would go, and leave the Arr column empty.
                            sb.Append($"average\t{diagdataList[i].DateType.ToString()}" + $"\t\t");
                            sb.Append($"\t{diagdataList[i].Systole.ToString()}" + $"\t{diagdataList[i].Diastole.ToString()}" + $"\t{diagdataList[i].Pulse.ToString()}" + $"\t");
                            sb.Append("\r\n");
                        }
                    }
                    else
                    {
                        sb.Append($"No Diagnostic Data");
                    }
                    break;
                case 5://Data Clear
                    // IsChecked is a bool?, so both check boxes must hold true or false here. A
                    // null value would make these casts throw.
                    bool checkUsual = (bool)checkBox_Clear_Usual.IsChecked;
                    bool checkDiagnotic = (bool)checkBox_Clear_Diag.IsChecked;
                    // The diagnostic flag is passed first and the usual flag second.
                    result = home.SendMessage(WBP_Home_A_BT.SendMessage.ToCommand.dataClearSelectMode(checkDiagnotic, checkUsual));
                    if (result.callback.CMD == (byte)WBP_Home_A_BT.Enum.Command.NACK)
                    {
                        sb.Append("NACK");
                        break;
                    }
                    if (!result.isReceived)
                    {
                        sb.Append("No call back,Please try again");
                        break;
                    }
                    sb.Append("The selected mode memory has been cleared");

                    break;
                case 6://Current Data Clear
                    result = home.SendMessage(WBP_Home_A_BT.SendMessage.ToCommand.dataClearCurrentMode());
                    if (result.callback.CMD == (byte)WBP_Home_A_BT.Enum.Command.NACK)
                    {
                        sb.Append("NACK");
                        break;
                    }
                    if (!result.isReceived)
                    {
                        sb.Append("No call back,Please try again");
                        break;
                    }
                    sb.Append("The current mode memory has been cleared");
                    break;
                case 7://UserID Write 
                    // Sends whatever textBox_NewID currently holds. Case 0 fills that box from the
                    // device.
                    result = home.SendMessage(WBP_Home_A_BT.SendMessage.ToCommand.userIDWrite(textBox_NewID.Text));
                    if (result.callback.CMD == (byte)WBP_Home_A_BT.Enum.Command.NACK)
                    {
                        sb.Append("NACK");
                        break;
                    }
                    if (!result.isReceived)
                    {
                        sb.Append("No call back,Please try again");
                        break;
                    }
                    sb.Append("New ID have writed");
                    break;
                case 8://DeviceSN Read 
                    result = home.SendMessage(WBP_Home_A_BT.SendMessage.ToCommand.deviceSNRead());
                    if (result.callback.CMD == (byte)WBP_Home_A_BT.Enum.Command.NACK)
                    {
                        sb.Append("NACK");
                        break;
                    }
                    if (!result.isReceived)
                    {
                        sb.Append("No call back,Please try again");
                        break;
                    }
                    // Also mirrored into textBox_NewSN for display.
                    string sn = (string)result.callback.Data;
                    GlobalFunction.PrintAllProperties(sn, ref sb);
                    textBox_NewSN.Text = sn;
                    break;
                case 9://Disconnect 
                    // On success it calls Home_OnDisConnected itself, so the buttons reset as soon
                    // as the call returns true.
                    if (await home.DisconnectWithBLE())
                    {
                        Home_OnDisConnected();
                        sb.Append("Bluetooth disconnection successful");
                        break;
                    }
                    sb.Append("Bluetooth disconnection failed");
                    break;                
                default:
                    break;
            }
            // Runs after every case, including default, and replaces the previous output instead
            // of appending to it.
            richTextBox1.SetText(sb.ToString());
        }

        /// <summary>
        /// Returns false for an empty string or any string containing "False" or "false", and true
        /// otherwise, so "0" gives true. A null value throws when Contains is called.
        /// </summary>
        private bool StringToBool(string value)
        {
            if (value.Contains("False") || value.Contains("false") || value.Equals(""))
                return false;
            return true;
        }
        /// <summary>
        /// Index 0 gives false and every other index gives true, including -1.
        /// </summary>
        private bool ComboToBool(int value)
        {
            if (value == 0)
                return false;
            return true;
        }
        /// <summary>
        /// An empty string gives 0. Anything else goes to int.Parse, which throws on non-numeric or
        /// overflowing text.
        /// </summary>
        private int StringToInt(string value)
        {
            if (value.Equals(""))
                return 0;
            return int.Parse(value);
        }
        /// <summary>
        /// Inverse of ComboToBool for the indexes 0 and 1.
        /// </summary>
        private int BooltoSelectIndex(bool value)
        {
            if (value == false)
                return 0;
            return 1;
        }

        /// <summary>
        /// Builds the first `home` with the entered key and starts its device watcher. It then
        /// locks the key box and this button so the setup happens only once. If any step throws,
        /// the message is shown and the button states after the failing step are not applied, so
        /// the user can try again.
        /// </summary>
        private void Button2_Click(object sender, EventArgs e)
        {
            try
            {
                key = textBox_key.Text;
                home = new WBP_Home_A_BT.WBP_Home_A_BT(key);
                home.OnConnected += Home_OnConnected;
                home.OnDisConnected += Home_OnDisConnected;
                home.InitDeviceWatcher();
                button_BLE.IsEnabled = true;
                textBox_key.IsEnabled = false;
                (sender as Button).IsEnabled = false;
            }
            catch (Exception a)
            {
                MessageBox.Show(a.Message);
            }

        }

        /// <summary>
        /// Renders each byte as two uppercase hex digits followed by a space, so {0x0A, 0xFF} gives
        /// "0A FF " with a trailing space. A null array gives an empty string.
        /// </summary>
        public static string ToHexString(byte[] bytes)
        {
            var hex = string.Empty;
            if (bytes != null)
            {
                StringBuilder strB = new StringBuilder();
                for (int i = 0; i < bytes.Length; i++)
                {
                    strB.Append(bytes[i].ToString("X2"));
                    strB.Append(" ");
                }
                hex = strB.ToString();
            }
            return hex;
        }

        [STAThread]
        private async void Button_BLE_Click(object sender, EventArgs e)
        {
            // The BLE path depends on WinRT support, so it is checked before the discovery dialog
            // opens.
            if (!GlobalFunction.WinRT_API_Support)
            {
                MessageBox.Show("Operating system requires Windows 10 1803 or higher!");
                return;
            }

            // ShowDialog blocks until the dialog closes. Its BLEAction stays None unless a device
            // was picked and the dialog's button pressed.
            Window_BluetoothDiscover window_BluetoothDiscover = new Window_BluetoothDiscover();
            window_BluetoothDiscover.ShowDialog();

            if (window_BluetoothDiscover.BLEAction == BLEAction.Connect)
            {
                // The old instance is disposed and a new one is built with the stored key, so each
                // connection starts from a fresh object. The event handlers are attached again
                // because they belong to the old instance.
                home?.Dispose();

                home = new WBP_Home_A_BT.WBP_Home_A_BT(key);
                home.OnConnected += Home_OnConnected;
                home.OnDisConnected += Home_OnDisConnected;

                var result = await home.ConnectWithBLE(window_BluetoothDiscover.BLE_ID);
                // Only this exact error text gets a hint and a UI reset. Any other connection
                // failure passes without a message here.
                if (result.ErrorMessage == "Device is unreachable (i.e. out of range or shutoff)")
                {
                    MessageBox.Show("Please check the connection or unpair BLE, both of PC and blood pressure monitor.");
                    Home_OnDisConnected(); 
                }
            }
        }


    }
}
