using System;

namespace GamepadDevice
{    
    /// <summary>
    /// xVal and yVal change only when CollectData reads that axis. They run from -127 to 129, with
    /// 0 at centre.
    /// </summary>
    public class JoystickEventArgs : EventArgs
    {
        public int xVal;
        public int yVal;
    }
}
