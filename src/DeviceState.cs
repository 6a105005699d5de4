using System;

namespace GamepadDevice
{
    /// <summary>
    /// CollectData sets state to "error" when the connection check fails, and the next passing
    /// check clears it to empty.
    /// </summary>
    public class DevStateEventArgs:EventArgs
    {
        public string state;
    }
}
