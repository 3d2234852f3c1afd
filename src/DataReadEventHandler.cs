namespace GALRILOR.USB
{
    /// <summary>
    /// User should implement this delegate to process the received data.
    /// </summary>
    /// <param name="data">
    /// reference of the received data
    /// </param>
    public delegate void DataReadEventHandler(byte[] data);

    /// <summary>
    /// Callback to user application code without marshalling. 'data' here points to the data buffer of the native thread.
    /// So the user code should copy the values to some place inside the function before returning control because the buffer
    /// may be modified by native code.
    /// </summary>
    unsafe internal delegate void HIDCallbackDelegate(byte* data);

    /// <summary>
    /// The pointer carries no length, so the handler must already know how many bytes are valid
    /// before reading.
    /// </summary>
    unsafe public delegate void NativeDataReadEventHandler(byte* data);

    /// <summary>
    /// Generic delegate to inform the HIDDevice status change.
    /// </summary>
    internal delegate void HIDDeviceChangedEventHandler(bool isArrival);
}
