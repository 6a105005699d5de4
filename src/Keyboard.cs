using System;

namespace GamepadDevice
{
    /// <summary>
    /// Carries no data, yet InputDevice still raises it every tick with one empty instance.
    /// </summary>
    public class KeyboardEventArgs:EventArgs
    {

    }
    
}
