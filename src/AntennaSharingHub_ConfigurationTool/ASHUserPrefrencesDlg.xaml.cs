/*
 * Fills the user preferences dialog from App.toolConfiguration and writes the choices back when
 * Save is clicked. On load it lists every COM port as a comPortComboItem, gives the ATC LITE USB
 * virtual port its own image, and preselects the saved port through SelectedComPortIndex, which
 * the XAML binds two-way to the combo box. Save rejects an empty selection, copies the port name
 * and check boxes into the shared configuration, and closes with DialogResult true. Cancel closes
 * with false and changes nothing.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace AntennaSharingHub_ConfigurationTool
{
    public class comPortComboItem
    {
        public string comPortName { get; set; }
        public string comPortDescp { get; set; }

        public string comPortImageSource { get; set; }

        public comPortComboItem(string comName, string comDescp, string comImage)
        {
            comPortName = comName;
            comPortDescp = comDescp;

            comPortImageSource = comImage;
        }
    }
    /// <summary>
    /// Interaction logic for ASHUserPrefrencesDlg.xaml
    /// </summary>
    public partial class ASHUserPrefrencesDlg : Window
    {
        ObservableCollection<comPortComboItem> combo_ComPortList;

        /// <summary>
        /// Index into combo_ComPortList; -1 means no port, which Save refuses.
        /// </summary>
        public int SelectedComPortIndex { get; set; }
        public ASHUserPrefrencesDlg()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The window is its own data context, so the XAML binding to SelectedComPortIndex
            // resolves against this class.
            this.DataContext = this;
            
            combo_ComPortList = new ObservableCollection<comPortComboItem>();
            
            cbUse_COMPortsList.ItemsSource = combo_ComPortList;

            List<Win32DeviceMgmt.DeviceInfo> com_PortList = Win32DeviceMgmt.GetAllCOMPorts();

            string atcliteVCPName = ATC200LITEUSB_Comm.GetATCLITE200USBVirtualCOMPortName();

            // selectedIndex stays 0 when the saved port is not found, so the first port is chosen.
            // For example, ports COM1, COM3 and COM4 with COM4 saved give index 2.
            int selectedIndex = 0, counter = 0;

            string preferedCOMPort = App.toolConfiguration.connect_COMPortName;

            // get the list of hardware devices of "Ports(COM)" device type
            foreach (Win32DeviceMgmt.DeviceInfo comDevice in com_PortList)
            {
                string comDeviceImgSorce = @"Resources\Images\port_flipped.png";

                if (!string.IsNullOrEmpty(atcliteVCPName) && atcliteVCPName == comDevice.name)
                {
                    comDeviceImgSorce = @"Resources\Images\ATCLiteBox.png";
                }

                if(!string.IsNullOrEmpty(preferedCOMPort) && preferedCOMPort == comDevice.name)
                {
                    selectedIndex = counter;
                }

                combo_ComPortList.Add(new comPortComboItem(comDevice.name, string.Format("[{0}]", comDevice.decsription), comDeviceImgSorce));

                counter++;
            }

            // With no ports at all the index is -1, so Save shows its error instead of indexing an
            // empty list.
            if (combo_ComPortList.Count > 0)
            {
                SelectedComPortIndex = selectedIndex;
            }
            else SelectedComPortIndex = -1;
            // The binding read the index when the data context was set, so the combo box shows
            // the index chosen here only once the binding reads it again.
            cbUse_COMPortsList.GetBindingExpression(ComboBox.SelectedIndexProperty).UpdateTarget();

            chkAllow_MultiAISG.IsChecked = App.toolConfiguration.IsAllowConfigMultiAISG;
            chkAllow_ReadOnly.IsChecked = App.toolConfiguration.IsAllowReadOnlyRETs;
            chkAllow_EmptyConfig.IsChecked = App.toolConfiguration.IsAllowEmptyConfig;
            chkSec_Password.IsChecked = App.toolConfiguration.IsSecurity_PasswordEnable;
            // The password box shows the saved value but cannot be changed here, and Save still
            // writes that value back.
            chkSec_Password.IsEnabled = false;
        }

        private void btnUser_Save_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedComPortIndex < 0)
            {
                MessageBox.Show("COM port name is empty!, Select a valid COM port name", "User Preferences", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            App.toolConfiguration.connect_COMPortName = (SelectedComPortIndex >= 0) ? combo_ComPortList[SelectedComPortIndex].comPortName : string.Empty;
            // A null IsChecked is stored as false.
            App.toolConfiguration.IsAllowConfigMultiAISG = chkAllow_MultiAISG.IsChecked.HasValue ? chkAllow_MultiAISG.IsChecked.Value : false;
            App.toolConfiguration.IsAllowReadOnlyRETs = chkAllow_ReadOnly.IsChecked.HasValue ? chkAllow_ReadOnly.IsChecked.Value : false;
            App.toolConfiguration.IsAllowEmptyConfig = chkAllow_EmptyConfig.IsChecked.HasValue ? chkAllow_EmptyConfig.IsChecked.Value : false;
            App.toolConfiguration.IsSecurity_PasswordEnable = chkSec_Password.IsChecked.HasValue ? chkSec_Password.IsChecked.Value : false;

            this.DialogResult = true;

            this.Close();
        }

        private void btnUser_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;

            this.Close();
        }

        /// <summary>
        /// Only enables or disables the port list. SelectedComPortIndex keeps its value, and Save
        /// still stores that port.
        /// </summary>
        private void rbUse_ATCLITEusb_Click(object sender, RoutedEventArgs e)
        {
            cbUse_COMPortsList.IsEnabled = false;
        }

        private void rbUse_COMport_Click(object sender, RoutedEventArgs e)
        {
            cbUse_COMPortsList.IsEnabled = true;
        }
    }
}
