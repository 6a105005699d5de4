/*
 * Prints each change in what a gamepad or joystick reports through its Button, Joystick and Device
 * events. Every handler turns its event into one text line and passes it to Show. Show keeps the
 * last text per name in shown, so repeated identical reports are printed once. Main subscribes
 * only after Init succeeds, then blocks in Dispatcher.Run.
 */
using GamepadDevice;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;

namespace GamepadExample
{
    // Prints what the gamepad's events report, each time it changes, until Ctrl+C
    class Program
    {
        static Dictionary<string, string> shown = new Dictionary<string, string>();

        static void Show(string name, string now) // Print only a change
        {
            string before;
            // The first report for a name always prints, because TryGetValue finds nothing.
            if (!shown.TryGetValue(name, out before) || before != now)
            {
                shown[name] = now;
                Console.WriteLine("{0}: {1}", name, now);
            }
        }

        static int Main()
        {
            var device = new InputDevice();
            if (device.Init() == -1)
            {
                Console.WriteLine("No gamepad or joystick attached.");
                return 1;
            }

            device.Button += (sender, e) =>
            {
                // Reads every public property of ButtonEventArgs by reflection and keeps the names
                // of those that are true, so holding Button3 and Button11 prints "Pressed: Button3
                // Button11".
                var pressed = typeof(ButtonEventArgs).GetProperties().Where(p => (bool)p.GetValue(e)).Select(p => p.Name);
                Show("Pressed", pressed.Any() ? string.Join(" ", pressed) : "none");
            };
            device.Joystick += (sender, e) => Show("Stick", "xVal " + e.xVal + ", yVal " + e.yVal);
            device.Device += (sender, e) => Show("Device", "state \"" + e.state + "\"");

            // The library's DispatcherTimer ticks on this thread's Dispatcher loop
            Dispatcher.Run();
            return 0;
        }
    }
}
