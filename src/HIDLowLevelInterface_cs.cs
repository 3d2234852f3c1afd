namespace GALRILOR.USB
{
    /// <summary>
    /// Passes only an index, so the receiver must look the data up itself.
    /// </summary>
    internal delegate void ProcHIDDataDelegate(int index);
}
