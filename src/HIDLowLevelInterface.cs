using System.Runtime.InteropServices;

namespace GALRILOR.USB
{
    /// <summary>
    /// Passes only an index, so the receiver must look the data up itself.
    /// </summary>
    internal delegate void ProcHIDDataDelegate(int index);

    /// <summary>
    /// The native HID library.
    /// </summary>
    internal static unsafe class HIDLowLevelInterface
    {
        // Returns the report length, 0 if not attached
        [DllImport("HIDLowLevelInterface")]
        public static extern int OpenHIDDevice(ushort vendorId, ushort productId, HIDCallbackDelegate callback);

        [DllImport("HIDLowLevelInterface")]
        public static extern void CloseHIDDevice();

        // WM_DEVICECHANGE then reaches the window
        [DllImport("HIDLowLevelInterface")]
        public static extern void* RegisterHIDNotification(System.IntPtr hWnd);
    }
}
