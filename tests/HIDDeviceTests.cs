/*
 * Checks HIDDevice against files. HID_DEVICES names a temp folder where files named by vendor and
 * product id act as attached devices, and appended text acts as reports. pump runs the message
 * loop until more than count events arrive or three seconds pass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using GALRILOR.USB;
using Xunit;

public class HIDDeviceTests
{
    [Fact]
    public unsafe void ReportsThisDeviceOnly()
    {
        var folder = Directory.CreateDirectory(Path.GetTempPath() + Guid.NewGuid()).FullName;
        var path = folder + "/04D8_003F";
        Environment.SetEnvironmentVariable("HID_DEVICES", folder);
        var events = new List<string>();
        var bytes = "";
        var thread = Thread.CurrentThread;
        Action<int> pump = count => SpinWait.SpinUntil(() => { Application.DoEvents(); return events.Count > count; }, 3000);
        using (var device = new HIDDevice(0x04D8, 0x003F))
        {
            device.ConnectionChanged += (sender, e) => events.Add(e.IsConnected ? "connected" : "removed");
            // Records an empty string when DataRead runs off the test thread, so the final list
            // also shows delivery through the message loop.
            device.DataRead += data => events.Add(Thread.CurrentThread == thread ? Encoding.ASCII.GetString(data) : "");
            device.NativeDataRead += data => bytes += (char)*data;
            File.WriteAllText(folder + "/1111_2222", "");
            pump(0);
            Assert.Empty(events);
            File.WriteAllText(path, "");
            pump(0);
            // The sixteen bytes are expected as two eight-byte reports; NativeDataRead keeps each
            // report's first byte, giving "A1".
            File.AppendAllText(path, "ABCDEFGH12345678");
            pump(2);
            File.Delete(path);
            File.Delete(folder + "/1111_2222");
            pump(4);
            Assert.Equal(new[] { "connected", "ABCDEFGH", "12345678", "removed" }, events);
            Assert.Equal("A1", bytes);
        }
    }
}
