using System;


namespace GamepadDevice
{
    /// <summary>
    /// One shared instance holds the last known state of every button and POV direction.
    /// InputDevice raises it on each timer tick, so flags persist until a later change clears them.
    /// </summary>
    public class ButtonEventArgs : EventArgs
    {
        public bool Button0 { get; set; }
        public bool Button1 { get; set; }
        public bool Button2 { get; set; }
        public bool Button3 { get; set; }
        public bool Button4 { get; set; }
        public bool Button5 { get; set; }
        public bool Button6 { get; set; }
        public bool Button7 { get; set; }
        public bool Button8 { get; set; }
        public bool Button9 { get; set; }
        public bool Button10 { get; set; }
        public bool Button11 { get; set; }
        public bool POVCtrl_UP { get; set; }
        public bool POVCtrl_DOWN { get; set; }
        public bool POVCtrl_LEFT { get; set; }
        public bool POVCtrl_RIGHT { get; set; }
        public bool Button5_UP { get; set; }
        public string Message;

    }
}
