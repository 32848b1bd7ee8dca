/*
 * Lists the scanning devices known to a ScanDeviceManager and lets the user connect, disconnect,
 * view information or open property pages for the selected one. The manager is created when the
 * window loads, and its events drive the display: a device-list change reconciles the bound
 * collection, and a status change refreshes that device's icon and the button states. Events
 * raised off the UI thread are re-sent through the Dispatcher before any control is touched. The
 * selected device is held in selectedDevice, and its Selected flag decides whether a status update
 * also resets the buttons.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Cti.Hardware.ScanDevice;
using Cti.Hardware.ScanDevice.Base;

namespace DeviceConfig
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Others
        /// <summary>
        /// Set as the ItemsSource of lvDevices in the constructor, so adding or removing a Device
        /// here updates the list view with no further code.
        /// </summary>
        public ObservableCollection<Device> collDevices { get; set; }

        /// <summary>
        /// Stays null until Window_Loaded runs InitSellezo; the handlers that dereference it assume
        /// the window has already loaded.
        /// </summary>
        ScanDeviceManager sellezo;
        #endregion 

        #region Ctor
        public MainWindow()
        {
            InitializeComponent();
            // The version shown comes from the assembly that contains ScanDeviceManager, not from
            // this application; for example, version 3.2.x.x gives "V3.2".
            Version version = Assembly.GetAssembly(typeof(ScanDeviceManager)).GetName().Version;
            this.Title = string.Format("Lumen Optics -- Device Config Editor V{0}.{1}", version.Major, version.Minor);
            collDevices = new ObservableCollection<Device>();
            lvDevices.ItemsSource = collDevices;
            // Buttons start disabled, and selecting a device enables the ones that apply.
            this.DisableAll();
        }
        #endregion

        #region Init
        void InitSellezo()
        {
            sellezo = new ScanDeviceManager();
            // The |= adds these status categories to whatever is already enabled instead of
            // replacing them.
            sellezo.EnabledStatusCategories |= DeviceStatusCategories.ConnectionStatusAndEngineFailure | DeviceStatusCategories.ScanningStatus;
            // The handlers are attached before LoadConfiguration and InitializeHardware, so events
            // raised during those calls are already handled.
            sellezo.DeviceListChanged += sellezo_DeviceListChanged;
            sellezo.DeviceStatusChanged += sellezo_DeviceStatusChanged;
            sellezo.ScanDeviceGatewayFailed += sellezo_ScanDeviceGatewayFailed;
            // InitializeHardware runs only if LoadConfiguration completes; the two caught
            // exception types show a message, and any other exception propagates out of
            // Window_Loaded.
            bool fConfigLoaded = false;
            try
            {
                sellezo.LoadConfiguration();
                fConfigLoaded = true;
            }
            catch (ConfigurationLoadingException exc)
            {
                MessageBox.Show(exc.Message, "DeviceConfig");
            }
            catch (ScanDeviceGatewayLoadingException exc)
            {
                MessageBox.Show(exc.Message, "DeviceConfig");
            }
            if (fConfigLoaded)
            {
                sellezo.InitializeHardware();
            }
        }
        void DisableAll()
        {
            foreach (Button button in new Button[] { btnConfig, btnConnect, btnDisconnect, btnInfo })
                button.IsEnabled = false;
        }
        #endregion

        #region Other Utility
        Device FindDevice(string deviceUniqueName)
        {
            // Linear search by unique name that returns null when no Device matches and the first
            // match if names repeat.
            return collDevices.FirstOrDefault(d => d.DeviceUniqueName == deviceUniqueName);
        }
        #endregion

        #region EventHandler
        void sellezo_DeviceListChanged(object sender, EventArgs e)
        {
            // The manager may raise this event on another thread. Invoke runs the same handler
            // synchronously on the UI thread, and the return stops the body from running a second
            // time.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new EventHandler(sellezo_DeviceListChanged), sender, e);
                return;
            }
            this.RefreshDeviceList();
            // The first device is auto-selected only when nothing is selected, so a selection the
            // user already made survives a refresh.
            if (lvDevices.Items.Count > 0 && lvDevices.SelectedItem == null)
                lvDevices.SelectedIndex = 0;
        }
        void sellezo_DeviceStatusChanged(object sender, DeviceStatusChangedEventArgs e)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new EventHandler<DeviceStatusChangedEventArgs>(sellezo_DeviceStatusChanged), sender, e);
                return;
            }
            this.UpdateUIWithDeviceStatus(e.DeviceUniqueName);
        }
        void sellezo_ScanDeviceGatewayFailed(object sender, ScanDeviceGatewayFailedEventArgs e)
        {
            // Unlike the other two handlers, this one does no Dispatcher marshalling before
            // showing the message box.
            MessageBox.Show(e.Message, "Device Config");
        }
        #endregion

        #region Click Event Handlers
        private void btnConfig_Click(object sender, RoutedEventArgs e)
        {
            // The click handler checks only the connection state here. The idle-scanning condition
            // is applied only through the button's enabled state.
            if (selectedDevice == null || selectedDevice.ConnectionStatus != ConnectionStatus.Connected)
                return;
            try
            {
                sellezo.ShowDevicePropertyPages(selectedDevice.DeviceUniqueName, true);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "Device Config");
            }        
        }
        private void btnInfo_Click(object sender, RoutedEventArgs e)
        {
            if (selectedDevice == null)
                return;
            try
            {
                sellezo.ShowDeviceInformation(selectedDevice.DeviceUniqueName);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "Device Config");                
            }
        }
        private void btnConnect_Click(object sender, RoutedEventArgs e)
        {
            if (selectedDevice == null)
                return;
            try
            {
                // The buttons are not updated here; they change when UpdateUIWithDeviceStatus next
                // runs for this device.
                sellezo.Connect(selectedDevice.DeviceUniqueName);
            }
            catch (DeviceNotFoundException)
            {
                MessageBox.Show("Device could not be found", "Device Config");
            }
            catch (DeviceAlreadyInUseException)
            {
                MessageBox.Show("Device is already in use. Please try after sometime", "Device Config");
            }
            catch (DeviceCommunicationFailureException exc)
            {
                MessageBox.Show("Communication with the device failed. Please try after sometime.\nMessage: " + exc.DeviceMessage,
                    "Device Config");
            }
            catch (DeviceFailureException exc)
            {
                MessageBox.Show("Failed to connect with the device.\nMessage: " + exc.DeviceMessage, "Device Config");
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "Device Config");
            }
        }
        private void btnDisconnect_Click(object sender, RoutedEventArgs e)
        {
            if (selectedDevice == null)
                return;
            try
            {
                sellezo.Disconnect(selectedDevice.DeviceUniqueName);
            }
            catch (DeviceNotFoundException)
            {
                MessageBox.Show("Device could not be found", "Device Config");
            }
            catch (DeviceFailureException exc)
            {
                MessageBox.Show("Device failure occured. Could not disconncet.\nMessage: " + exc.DeviceMessage, "Device Config");
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "Device Config");
            }
        }
        #endregion

        #region Window Event Handlers
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            InitSellezo();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // sellezo is only assigned once Loaded runs InitSellezo. This null check covers a window
            // closed before that point.
            if (sellezo != null)
                sellezo.Close();
        }
        #endregion

        #region LvDevices Events
        Device selectedDevice;
        private void lvDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing Selected on deselected items means that later status events for those
            // devices no longer change the buttons.
            foreach (Device item in e.RemovedItems)
                item.Selected = false;
            selectedDevice = lvDevices.SelectedItem as Device;
            if (selectedDevice != null)
            {
                // Info needs only a selection. The other buttons depend on the device's state and
                // are set by UpdateUIWithDeviceStatus.
                if (!btnInfo.IsEnabled)
                {
                    btnInfo.IsEnabled = true;
                }
                selectedDevice.Selected = true;
                UpdateUIWithDeviceStatus(selectedDevice.DeviceUniqueName);
            }
            else
            {
                // With no selection, for example after a refresh empties the list, all four
                // buttons are disabled.
                DisableAll();
            }
        }
        #endregion 

        #region Util
        void UpdateUIWithDeviceStatus(string deviceUniqueName)
        {
            Device theDevice = FindDevice(deviceUniqueName);
            if (theDevice == null)
                return;
            // A null snapshot is treated as Fault with Unknown scanning status, which leaves
            // Connect, Disconnect and Config all disabled for a selected device.
            DeviceStatusSnapshot snapshot = sellezo.GetDeviceStatusSnapshot(theDevice.DeviceUniqueName);
            theDevice.ConnectionStatus = snapshot == null ? ConnectionStatus.Fault : snapshot.ConnectionStatus;
            theDevice.ScanningStatus = snapshot == null ? DocumentScanningStatus.Unknown : snapshot.ScanningStatus;
            theDevice.SetIcon();       
            // Only the selected device drives the buttons; status changes for other devices update
            // just their icon.
            if (theDevice.Selected)
            {
                // For example, Connected and Idle enables Disconnect and Config, Connected while
                // scanning enables only Disconnect, and Disconnected enables only Connect.
                btnConnect.IsEnabled = (theDevice.ConnectionStatus == ConnectionStatus.Disconnected);
                btnDisconnect.IsEnabled = (theDevice.ConnectionStatus == ConnectionStatus.Connected);
                btnConfig.IsEnabled = (theDevice.ConnectionStatus == ConnectionStatus.Connected) && (theDevice.ScanningStatus == DocumentScanningStatus.Idle);
            }
        }
        void RefreshDeviceList()
        {
            string[] currentDevices = sellezo.GetDeviceList();
            // The loop runs backward so that RemoveAt does not shift the indices still to be
            // checked.
            for (int i = collDevices.Count - 1; i >= 0; i--)
            {
                if (!currentDevices.Contains(collDevices[i].DeviceUniqueName))
                    collDevices.RemoveAt(i);
            }
            // The second pass adds devices not yet in the collection and updates any friendly name
            // that has changed.
            foreach (string deviceUniqueName in currentDevices)
            {
                string friendlyName = sellezo.GetDeviceFriendlyName(deviceUniqueName);
                Device theDevice = FindDevice(deviceUniqueName);
                if (theDevice == null)
                {
                    Device newDevice = new Device();
                    newDevice.DeviceUniqueName = deviceUniqueName;
                    newDevice.DeviceFriendlyName = friendlyName; 
                    collDevices.Add(newDevice);
                }
                else if (theDevice.DeviceFriendlyName != friendlyName)
                {
                    theDevice.DeviceFriendlyName = friendlyName;
                    // The default view is refreshed so the list redisplays the changed name.
                    CollectionViewSource.GetDefaultView(collDevices).Refresh();
                }
            }
            // The count label is updated after both passes, so it matches the reconciled
            // collection.
            lblDeviceNum.Content = collDevices.Count.ToString();
        }
        #endregion 
    }
}
