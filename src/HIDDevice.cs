/*
 * Turns one HID device's native report callbacks into events. OnNativeData raises NativeDataRead
 * at once, copies the report into a 64-slot ring and queues ProcHIDData through the monitor to
 * raise DataRead with that copy. Monitor notices make OnHIDDeviceChanged reopen the device and
 * report attach or removal. _reportLength above zero marks the device as attached.
 */
using System;

namespace GALRILOR.USB
{
    /// <summary>
    /// Reads one USB HID device and tells when it comes or goes.
    /// </summary>
    public class HIDDevice : IDisposable
    {
        readonly ushort _vendorId, _productId;
        readonly HIDMonitor _monitor;
        // Lives while native code may call it
        readonly HIDCallbackDelegate _callback;
        readonly byte[][] _ring = new byte[64][];
        int _next;
        int _reportLength;

        public unsafe HIDDevice(ushort vendorId, ushort productId)
        {
            _vendorId = vendorId;
            _productId = productId;
            _monitor = new HIDMonitor();
            _monitor.HIDDeviceChanged += OnHIDDeviceChanged;
            _callback = OnNativeData;
            // A report length above zero means the device was found and opened.
            _reportLength = HIDLowLevelInterface.OpenHIDDevice(_vendorId, _productId, _callback);
        }

        public event DataReadEventHandler DataRead;
        public event NativeDataReadEventHandler NativeDataRead;
        public event EventHandler<ConnectionChangedEventArgs> ConnectionChanged;

        unsafe void OnNativeData(byte* data)
        {
            NativeDataReadEventHandler handler = NativeDataRead;
            if (handler != null)
                handler(data);
            // The index advances before use, so the first report lands in slot 1 and the report
            // after slot 63 lands in slot 0.
            int index = _next = (_next + 1) % _ring.Length;
            byte[] report = _ring[index] = new byte[_reportLength];
            for (int i = 0; i < report.Length; i++)
                report[i] = data[i];
            _monitor.BeginInvoke(new ProcHIDDataDelegate(ProcHIDData), index);
        }

        void ProcHIDData(int index)
        {
            DataReadEventHandler handler = DataRead;
            if (handler != null)
                handler(_ring[index]);
        }

        void OnHIDDeviceChanged(bool isArrival)
        {
            bool wasConnected = _reportLength > 0;
            // An arrival while already attached leaves the open handle and the state unchanged.
            if (isArrival && wasConnected)
                return;
            // Reopening tells if this device is attached
            HIDLowLevelInterface.CloseHIDDevice();
            _reportLength = HIDLowLevelInterface.OpenHIDDevice(_vendorId, _productId, _callback);
            EventHandler<ConnectionChangedEventArgs> handler = ConnectionChanged;
            // Fires only when the state flips. For example, removing another device while this one
            // stays attached reopens with a length above zero and raises nothing.
            if (handler != null && _reportLength > 0 != wasConnected)
                handler(this, new ConnectionChangedEventArgs(!wasConnected));
        }

        public void Dispose()
        {
            HIDLowLevelInterface.CloseHIDDevice();
            _monitor.Dispose();
        }
    }
}
