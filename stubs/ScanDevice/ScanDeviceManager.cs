// Stand-in for the vendor's scan-device SDK (Cti.Hardware.ScanDevice), which can't be had; called
// members only. A scan device is a device, so none is driven: the devices are read from the file
// that the environment variable CTI_SCANDEVICE_CONFIG names, one a line, fields separated by ';':
// unique name, friendly name, then the device's settings (name=value). Empty lines and lines that
// start with '#' are passed over.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Cti.Hardware.ScanDevice.Base;

namespace Cti.Hardware.ScanDevice
{
    public class ScanDeviceManager
    {
        class ScanDevice
        {
            public string FriendlyName;
            public string[] Settings;
            public ConnectionStatus ConnectionStatus = ConnectionStatus.Disconnected;
            public DocumentScanningStatus ScanningStatus = DocumentScanningStatus.Unknown;
        }

        readonly Dictionary<string, ScanDevice> devices = new Dictionary<string, ScanDevice>();
        string[] configuration = new string[0];

        public DeviceStatusCategories EnabledStatusCategories { get; set; }
        public event EventHandler DeviceListChanged;
        public event EventHandler<DeviceStatusChangedEventArgs> DeviceStatusChanged;
#pragma warning disable CS0067 // The stand-in has no gateway that could fail.
        public event EventHandler<ScanDeviceGatewayFailedEventArgs> ScanDeviceGatewayFailed;
#pragma warning restore CS0067

        public void LoadConfiguration()
        {
            string path = Environment.GetEnvironmentVariable("CTI_SCANDEVICE_CONFIG");
            try
            {
                configuration = File.ReadAllLines(path);
            }
            catch (Exception exc)
            {
                throw new ConfigurationLoadingException("The scan-device configuration '" + path + "' could not be loaded: " + exc.Message);
            }
        }

        public void InitializeHardware()
        {
            devices.Clear();
            foreach (string line in configuration)
            {
                string[] fields = line.Split(';').Select(field => field.Trim()).ToArray();
                if (fields[0].Length == 0 || fields[0].StartsWith("#"))
                    continue;
                devices[fields[0]] = new ScanDevice
                {
                    FriendlyName = fields.Length > 1 ? fields[1] : fields[0],
                    Settings = fields.Skip(2).ToArray(),
                };
            }
            DeviceListChanged?.Invoke(this, EventArgs.Empty);
        }

        public string[] GetDeviceList() => devices.Keys.ToArray();

        public string GetDeviceFriendlyName(string deviceUniqueName) => Find(deviceUniqueName).FriendlyName;

        public DeviceStatusSnapshot GetDeviceStatusSnapshot(string deviceUniqueName)
        {
            if (!devices.TryGetValue(deviceUniqueName, out ScanDevice device))
                return null;
            return new DeviceStatusSnapshot { ConnectionStatus = device.ConnectionStatus, ScanningStatus = device.ScanningStatus };
        }

        public void Connect(string deviceUniqueName)
        {
            ScanDevice device = Find(deviceUniqueName);
            if (device.ConnectionStatus == ConnectionStatus.Connected)
                throw new DeviceAlreadyInUseException();
            SetStatus(deviceUniqueName, device, ConnectionStatus.Connected, DocumentScanningStatus.Idle);
        }

        public void Disconnect(string deviceUniqueName)
        {
            SetStatus(deviceUniqueName, Find(deviceUniqueName), ConnectionStatus.Disconnected, DocumentScanningStatus.Unknown);
        }

        public void ShowDevicePropertyPages(string deviceUniqueName, bool modal)
        {
            ScanDevice device = Find(deviceUniqueName);
            MessageBox.Show(device.Settings.Length == 0 ? "No settings" : string.Join("\n", device.Settings),
                device.FriendlyName + " settings");
        }

        public void ShowDeviceInformation(string deviceUniqueName)
        {
            ScanDevice device = Find(deviceUniqueName);
            MessageBox.Show("Unique name: " + deviceUniqueName + "\nFriendly name: " + device.FriendlyName +
                "\nConnection: " + device.ConnectionStatus + "\nScanning: " + device.ScanningStatus,
                device.FriendlyName + " information");
        }

        public void Close()
        {
            foreach (ScanDevice device in devices.Values)
            {
                device.ConnectionStatus = ConnectionStatus.Disconnected;
                device.ScanningStatus = DocumentScanningStatus.Unknown;
            }
        }

        ScanDevice Find(string deviceUniqueName)
        {
            if (!devices.TryGetValue(deviceUniqueName, out ScanDevice device))
                throw new DeviceNotFoundException();
            return device;
        }

        void SetStatus(string deviceUniqueName, ScanDevice device, ConnectionStatus connection, DocumentScanningStatus scanning)
        {
            device.ConnectionStatus = connection;
            device.ScanningStatus = scanning;
            if ((EnabledStatusCategories & DeviceStatusCategories.ConnectionStatusAndEngineFailure) != 0)
                DeviceStatusChanged?.Invoke(this, new DeviceStatusChangedEventArgs { DeviceUniqueName = deviceUniqueName });
        }
    }

    public class DeviceStatusChangedEventArgs : EventArgs
    {
        public string DeviceUniqueName { get; internal set; }
    }

    public class ScanDeviceGatewayFailedEventArgs : EventArgs
    {
        public string Message { get; internal set; }
    }

    public class ConfigurationLoadingException : Exception
    {
        public ConfigurationLoadingException(string message) : base(message) { }
    }

    public class ScanDeviceGatewayLoadingException : Exception { }

    public class DeviceNotFoundException : Exception { }

    public class DeviceAlreadyInUseException : Exception { }

    public class DeviceCommunicationFailureException : Exception
    {
        public string DeviceMessage { get; internal set; }
    }

    public class DeviceFailureException : Exception
    {
        public string DeviceMessage { get; internal set; }
    }
}
