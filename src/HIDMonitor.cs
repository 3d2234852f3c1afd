using System;
using System.Windows.Forms;
using System.Diagnostics;

namespace GALRILOR.USB
{
    /// <summary>
    /// HIDMonitor is a class that receives window messages to monitor HID device
    /// attach/remove. It raises HIDDeviceChanged event when device attachment has been changed.
    /// </summary>
    internal class HIDMonitor : Control
    {
        /// <summary>
        /// Only the arrival and remove-complete wParam values raise the event; every other
        /// WM_DEVICECHANGE value passes through unreported.
        /// </summary>
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        // Window handle for device status change notification
        unsafe void* _notifyHandle;

        // constructor
        public unsafe HIDMonitor()
        {
            _notifyHandle = null;

            // This call is required for using window handle, because it creates
            // its own window messaging system to receive notifications.
            this.CreateControl();
            _notifyHandle = HIDLowLevelInterface.RegisterHIDNotification(this.Handle);
        }

        /// <summary>
        /// Invoked synchronously inside WndProc, on the thread that owns the window handle. The
        /// lParam device type is not checked, so any device change the window is notified of raises
        /// it.
        /// </summary>
        public event HIDDeviceChangedEventHandler HIDDeviceChanged;

        // Process window message to detect device attach/remove
        protected override void WndProc(ref Message m)
        {
            // if unique message for device status change has been received
            if (m.Msg == WM_DEVICECHANGE)
            {
                // if a device has been attached
                if (m.WParam.ToInt32() == DBT_DEVICEARRIVAL)
                {
                    Debug.WriteLine("A device has been attached.");

                    // raise event to inform the device status change.
                    HIDDeviceChangedEventHandler handler = HIDDeviceChanged;
                    // The handler is copied to a local first so that an unsubscribe between the
                    // null check and the call cannot cause a null invocation.
                    if (handler != null)
                        handler(true);
                }
                // if a device has been removed
                else if (m.WParam.ToInt32() == DBT_DEVICEREMOVECOMPLETE)
                {
                    Debug.WriteLine("A device has been removed.");

                    // raise event to inform the device status change.
                    HIDDeviceChangedEventHandler handler = HIDDeviceChanged;
                    if (handler != null)
                        handler(false);
                }
            }
            // Runs for every message, device changes included, so default processing still happens
            // after subscribers return.
            base.WndProc(ref m);
        }
    }

    /// <summary>
    /// Immutable: the connection state is fixed at construction.
    /// </summary>
    public class ConnectionChangedEventArgs : EventArgs
    {
        private bool _isConnected;
        public ConnectionChangedEventArgs(bool isConnected) { _isConnected = isConnected; }
        public bool IsConnected { get { return _isConnected; } }
    }
}
