using System;
using System.Windows.Forms;
using GALRILOR.USB;

/// <summary>
/// Prints the events of the device 04D8:003F.
/// </summary>
static class Program
{
    static void Main()
    {
        var device = new HIDDevice(0x04D8, 0x003F);
        device.ConnectionChanged += (sender, e) => Console.WriteLine(e.IsConnected ? "connected" : "removed");
        device.DataRead += data => Console.WriteLine(BitConverter.ToString(data));
        Application.Run();
    }
}
