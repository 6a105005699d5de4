using SharpDX.DirectInput;
using System;
using System.Windows.Threading;

namespace GamepadDevice
{
    public class InputDevice
    {
        ButtonEventArgs buttonState = new ButtonEventArgs();
        JoystickEventArgs joystickState = new JoystickEventArgs();
        KeyboardEventArgs keyboardState = new KeyboardEventArgs();
        DevStateEventArgs deviceState = new DevStateEventArgs();
        DirectInput directInput = new DirectInput();
        public bool connected = false;
        Guid joystickGuid = Guid.Empty;
        
        Joystick gamepad;
        Keyboard keyboard;
        public string ControllerInfo;

        public string stateOffset; // For debugging

        DispatcherTimer _timer; // Collect Main data.
        
        public event ButtonEventHandler Button;
        public delegate void ButtonEventHandler(object sender, ButtonEventArgs e);

        public event JoystickEventHandler Joystick;
        public delegate void JoystickEventHandler(object sender, JoystickEventArgs e);
        
        public event KeyboardEventHandler Keyboard;
        public delegate void KeyboardEventHandler(object sender, KeyboardEventArgs e);

        public event DeviceStateEventHandler Device;
        public delegate void DeviceStateEventHandler(object sender, DevStateEventArgs e);

        public int Init() // Device
        {
            ///////////////////// gamepad
            foreach (var deviceInstance in directInput.GetDevices(DeviceType.Gamepad,DeviceEnumerationFlags.AllDevices))
            {
                // The last enumerated device wins when several are attached.
                joystickGuid = deviceInstance.InstanceGuid;
            }

            // If Gamepad not found, look for a Joystick
            if (joystickGuid == Guid.Empty)
            {
                foreach (var deviceInstance in directInput.GetDevices(DeviceType.Joystick,DeviceEnumerationFlags.AllDevices))
                {
                    joystickGuid = deviceInstance.InstanceGuid;
                }
            }
            // If no gamepad
            if (joystickGuid == Guid.Empty)
            {
                Console.WriteLine("ーーーーーーーーーーーーーーーーーーーNo gamepad/Gamepad found.");
                // Returns before SetupTimer, so no events are ever raised after a failure.
                return -1;                                        // Failure  
            }

            // Instantiate the joystick
            gamepad = new Joystick(directInput, joystickGuid);

            keyboard = new Keyboard(directInput);

            Console.WriteLine("Found Joystick/Gamepad with GUID: {0}", joystickGuid);

            // Query all suported ForceFeedback effects
            var allEffects = gamepad.GetEffects();
            foreach (var effectInfo in allEffects)
                Console.WriteLine("Effect available {0}", effectInfo.Name);

            // Set BufferSize in order to use buffered data.
            gamepad.Properties.BufferSize = 128;

            // Acquire the gamepad
            gamepad.Acquire();

            ///////////////////// keyboard
            keyboard.Properties.BufferSize = 128;
            keyboard.Acquire();

            ///////////////////// timer
            SetupTimer();
            // Starts with no error reported.
            deviceState.state = "";

            return 0; // Succsess
        }

        /// <summary>
        /// Runs once per timer tick and re-enumerates each time. joystickGuid keeps its last value
        /// when nothing enumerates, so the Joystick fallback runs only while it is still empty.
        /// </summary>
        public Boolean connectionCheck()
        {
            foreach (var deviceInstance in directInput.GetDevices(DeviceType.Gamepad, DeviceEnumerationFlags.AllDevices))
            {
                joystickGuid = deviceInstance.InstanceGuid;
            }

            // If Gamepad not found, look for a Joystick
            if (joystickGuid == Guid.Empty)
            {
                foreach (var deviceInstance in directInput.GetDevices(DeviceType.Joystick, DeviceEnumerationFlags.AllDevices))
                {
                    joystickGuid = deviceInstance.InstanceGuid;
                }
            }

            // A device that enumerated earlier but is no longer attached fails here before the
            // Empty check is reached.
            if (!directInput.IsDeviceAttached(joystickGuid))
            {
                Console.WriteLine("unpluded");
                return false;
            }
            // If no gamepad
            if (joystickGuid == Guid.Empty)
            {
                Console.WriteLine("ーーーーーーーーーーーーーーーーーーーNo gamepad/Gamepad found.");
                return false;                                        // Failure  
            }

            // Clears an "error" left by an earlier failed tick.
            deviceState.state = "";
            return true;
        }


        private void SetupTimer() // timer
        {
            _timer = new DispatcherTimer();
            // Set timer interval to short interval, so even a small movement will show on target
            _timer.Interval = TimeSpan.FromMilliseconds(1);
            
            _timer.Tick += new EventHandler(CollectData);
            _timer.Start();
        }

        /// <summary>
        /// Drains all buffered changes since the previous tick and folds them into the shared state
        /// objects. All four events are then raised even when nothing changed or the check failed.
        /// </summary>
        private void CollectData(object sender, EventArgs ea) // Get main data grom gamepad
        {
            // Check the state of the gamepad.
            // Poll events from joystick
            if (connectionCheck() == true)
            {
                gamepad.Acquire(); // Acquire again, as unplugging the gamepad loses it
                gamepad.Poll();
                var datas = gamepad.GetBufferedData();

                foreach (var state in datas)
                {
                    // Holds only the offset of the last change in the batch.
                    stateOffset = state.Offset.ToString();

                    if (state.Offset == JoystickOffset.X)
                    {
                        // Centre 32511 maps to 0. Integer division truncates, so Value 0 gives
                        // -127 and 65535 gives (127*33024)/32511 = 129.
                        joystickState.xVal = (127 * (state.Value - 32511)) / 32511;
                    }
                    if (state.Offset == JoystickOffset.Y)
                    {
                        joystickState.yVal = (127 * (state.Value - 32511)) / 32511;
                    }

                    // A new direction replaces the previous one
                    if (state.Offset == JoystickOffset.PointOfViewControllers0 && state.Value % 9000 == 0)
                    {
                        buttonState.POVCtrl_UP = false;
                        buttonState.POVCtrl_DOWN = false;
                        buttonState.POVCtrl_LEFT = false;
                        buttonState.POVCtrl_RIGHT = false;
                    }

                    // Clockwise from up: 0 up, 9000 right, 18000 down, 27000 left.
                    if (state.Offset == JoystickOffset.PointOfViewControllers0 && state.Value == 0)
                    {
                        buttonState.POVCtrl_UP = true;
                    }
                    else if (state.Offset == JoystickOffset.PointOfViewControllers0 && state.Value == 18000)
                    {
                        buttonState.POVCtrl_DOWN = true;
                    }
                    else if (state.Offset == JoystickOffset.PointOfViewControllers0 && state.Value == 27000)
                    {
                        buttonState.POVCtrl_LEFT = true;
                    }
                    else if (state.Offset == JoystickOffset.PointOfViewControllers0 && state.Value == 9000)
                    {
                        buttonState.POVCtrl_RIGHT = true;
                    }


                    else if (state.Offset == JoystickOffset.PointOfViewControllers0 && state.Value == -1)
                    {
                        buttonState.POVCtrl_UP = false;
                        buttonState.POVCtrl_DOWN = false;
                        buttonState.POVCtrl_LEFT = false;
                        buttonState.POVCtrl_RIGHT = false;
                    }


                    // A button reads 128 when pressed and 0 when released. Any other value leaves
                    // the flag as it was.
                    if (state.Offset == JoystickOffset.Buttons0 && state.Value == 128)
                    {
                        buttonState.Button0 = true;
                    }
                    else if (state.Offset == JoystickOffset.Buttons0 && state.Value == 0)
                    {
                        buttonState.Button0 = false;
                    }
                    if (state.Offset == JoystickOffset.Buttons1 && state.Value == 128)
                    {
                        buttonState.Button1 = true;
                    }
                    else if (state.Offset == JoystickOffset.Buttons1 && state.Value == 0)
                    {
                        buttonState.Button1 = false;
                    }

                    if (state.Offset == JoystickOffset.Buttons2 && state.Value == 128)
                    {
                        buttonState.Button2 = true;
                    }
                    else if (state.Offset == JoystickOffset.Buttons2 && state.Value == 0)
                    {
                        buttonState.Button2 = false;
                    }

                    if (state.Offset == JoystickOffset.Buttons3 && state.Value == 128)
                    {
                        buttonState.Button3 = true;

                    }
                    else if (state.Offset == JoystickOffset.Buttons3 && state.Value == 0)
                    {
                        buttonState.Button3 = false;
                    }

                    if (state.Offset == JoystickOffset.Buttons4 && state.Value == 128)
                    {
                        buttonState.Button4 = true;
                    }
                    else if (state.Offset == JoystickOffset.Buttons4 && state.Value == 0)
                    {
                        buttonState.Button4 = false;
                    }

                    if (state.Offset == JoystickOffset.Buttons5 && state.Value == 128)
                    {
                        buttonState.Button5 = true;
                    }
                    else if (state.Offset == JoystickOffset.Buttons5 && state.Value == 0)
                    {
                        buttonState.Button5 = false;
                    }

                    if (state.Offset == JoystickOffset.Buttons6 && state.Value == 128)
                    {
                        buttonState.Button6 = true;
                    }
                    else if (state.Offset == JoystickOffset.Buttons6 && state.Value == 0)
                    {
                        buttonState.Button6 = false;
                    }

                    if (state.Offset == JoystickOffset.Buttons7 && state.Value == 128)
                    {
                        buttonState.Button7 = true;
                    }
                    else if (state.Offset == JoystickOffset.Buttons7 && state.Value == 0)
                    {
                        buttonState.Button7 = false;
                    }

                    if (state.Offset == JoystickOffset.Buttons8 && state.Value == 128)
                    {
                        buttonState.Button8 = true;
                    }
                    else if (state.Offset == JoystickOffset.Buttons8 && state.Value == 0)
                    {
                        buttonState.Button8 = false;
                    }

                    if (state.Offset == JoystickOffset.Buttons9 && state.Value == 128)
                    {
                        buttonState.Button9 = true;
                    }
                    else if (state.Offset == JoystickOffset.Buttons9 && state.Value == 0)
                    {
                        buttonState.Button9 = false;
                    }

                    if (state.Offset == JoystickOffset.Buttons10 && state.Value == 128)
                    {
                        buttonState.Button10 = true;
                    }
                    else if (state.Offset == JoystickOffset.Buttons10 && state.Value == 0)
                    {
                        buttonState.Button10 = false;
                    }

                    if (state.Offset == JoystickOffset.Buttons11 && state.Value == 128)
                    {
                        buttonState.Button11 = true;
                    }
                    else if (state.Offset == JoystickOffset.Buttons11 && state.Value == 0)
                    {
                        buttonState.Button11 = false;
                    }
                }
            }
            else
            {
                // Button and joystick values stay at their last known state while disconnected.
                deviceState.state = "error";
            }
            
            // Handlers receive the same instances every tick, so they must copy any values they
            // keep.
            if (Button != null)
            {
                Button(this, buttonState);
            }

            if (Joystick != null)
            {
                Joystick(this, joystickState);
            }

            if (Keyboard != null)
            {
                Keyboard(this, keyboardState);
            }

            if (Device != null)
            {
                Device(this, deviceState);
            }

        }
    }
}
