using System.Windows.Media;
using Cti.Hardware.ScanDevice.Base;

namespace DeviceConfig
{
    /// <summary>
    /// One scan device in the list, with the status last read from the SDK.
    /// </summary>
    public class Device
    {
        public string DeviceUniqueName { get; set; }
        public string DeviceFriendlyName { get; set; }
        public bool Selected { get; set; }
        public ConnectionStatus ConnectionStatus { get; set; }
        public DocumentScanningStatus ScanningStatus { get; set; }
        public ImageSource Icon { get; private set; }

        /// <summary>
        /// A dot whose colour tells the status: green when connected and idle, blue when connected
        /// and not idle, grey when disconnected, red on a fault.
        /// </summary>
        public void SetIcon()
        {
            Brush brush = ConnectionStatus == ConnectionStatus.Fault ? Brushes.Red
                : ConnectionStatus == ConnectionStatus.Disconnected ? Brushes.Gray
                : ScanningStatus == DocumentScanningStatus.Idle ? Brushes.Green : Brushes.Blue;
            Icon = new DrawingImage(new GeometryDrawing(brush, null, new EllipseGeometry(new System.Windows.Point(8, 8), 8, 8)));
        }
    }
}
