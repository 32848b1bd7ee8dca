// Stand-in for the vendor's scan-device SDK (Cti.Hardware.ScanDevice.Base), which can't be had:
// the status types that DeviceConfig reads, called members only.
using System;

namespace Cti.Hardware.ScanDevice.Base
{
    [Flags]
    public enum DeviceStatusCategories
    {
        ConnectionStatusAndEngineFailure = 1,
        ScanningStatus = 2,
    }

    public enum ConnectionStatus
    {
        Disconnected,
        Connected,
        Fault,
    }

    public enum DocumentScanningStatus
    {
        Unknown,
        Idle,
    }

    public class DeviceStatusSnapshot
    {
        public ConnectionStatus ConnectionStatus { get; internal set; }
        public DocumentScanningStatus ScanningStatus { get; internal set; }
    }
}
