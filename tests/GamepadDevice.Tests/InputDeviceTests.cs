/*
 * Tests InputDevice by writing the text file that DIRECTINPUT_DEVICE names, then appending update
 * lines to it. Each test pumps this thread's Dispatcher so InputDevice can raise its events. Start
 * writes the first device text and asserts that Init returns 0. PumpUntil waits until the expected
 * event arguments arrive or five seconds pass.
 */
using System;
using System.IO;
using System.Windows.Threading;
using Xunit;

namespace GamepadDevice.Tests
{
    // One class, so the tests run one at a time against DIRECTINPUT_DEVICE
    public class InputDeviceTests : IDisposable
    {
        /// <summary>
        /// A new GUID name for each test instance, so no test reads a file left by another.
        /// </summary>
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");

        public InputDeviceTests()
        {
            Environment.SetEnvironmentVariable("DIRECTINPUT_DEVICE", file);
        }

        public void Dispose()
        {
            File.Delete(file);
        }

        InputDevice Start(string deviceText)
        {
            File.WriteAllText(file, deviceText);
            var device = new InputDevice();
            Assert.Equal(0, device.Init());
            return device;
        }

        // Pump this thread's Dispatcher, as a WPF program does, until done() or 5 seconds
        static bool PumpUntil(Func<bool> done)
        {
            // PushFrame runs a nested loop on this thread until frame.Continue is false, which the
            // 10 ms timer sets once done() holds or the deadline passes.
            var frame = new DispatcherFrame();
            var stop = DateTime.Now.AddSeconds(5);
            var check = new DispatcherTimer(TimeSpan.FromMilliseconds(10), DispatcherPriority.Normal,
                delegate { frame.Continue = !done() && DateTime.Now < stop; }, Dispatcher.CurrentDispatcher);
            check.Start();
            Dispatcher.PushFrame(frame);
            check.Stop();
            // Checked again after the loop, so a timeout returns false and the caller's assert
            // fails.
            return done();
        }

        [Theory]
        [InlineData(null, -1)]
        [InlineData("Gamepad ConstantForce Sine\n", 0)]
        [InlineData("Joystick\n", 0)]
        public void InitFindsAGamepadOrElseAJoystick(string deviceText, int result)
        {
            // With null no file is written at the path, so Init finds no device and returns -1.
            if (deviceText != null)
            {
                File.WriteAllText(file, deviceText);
            }
            Assert.Equal(result, new InputDevice().Init());
        }

        [Fact]
        public void ButtonEventReportsPressedAndReleasedButtons()
        {
            var device = Start("Gamepad\nButtons3 128\nButtons11 128\n");
            ButtonEventArgs buttons = null;
            device.Button += (s, e) => buttons = e;
            Assert.True(PumpUntil(() => buttons != null && buttons.Button3 && buttons.Button11 && !buttons.Button0));

            // Releasing Button3 with value 0 must give a later event with Button3 off and Button11
            // still held.
            File.AppendAllText(file, "Buttons3 0\n");
            Assert.True(PumpUntil(() => !buttons.Button3 && buttons.Button11));
        }

        [Fact]
        public void ButtonEventReportsEachPovDirectionAndTheCentre()
        {
            var device = Start("Gamepad\n");
            ButtonEventArgs buttons = null;
            device.Button += (s, e) => buttons = e;
            Func<string> directions = () => (buttons.POVCtrl_UP ? "UP" : "") + (buttons.POVCtrl_DOWN ? "DOWN" : "")
                + (buttons.POVCtrl_LEFT ? "LEFT" : "") + (buttons.POVCtrl_RIGHT ? "RIGHT" : "");

            // Each entry pairs a POV value with the single direction expected, and -1 afterwards
            // must clear all four.
            foreach (var pov in new[] { "0 UP", "9000 RIGHT", "18000 DOWN", "27000 LEFT" })
            {
                File.AppendAllText(file, "PointOfViewControllers0 " + pov.Split(' ')[0] + "\n");
                Assert.True(PumpUntil(() => buttons != null && directions() == pov.Split(' ')[1]));
                File.AppendAllText(file, "PointOfViewControllers0 -1\n");
                Assert.True(PumpUntil(() => directions() == ""));
            }

            // From one direction to another without the centre between
            File.AppendAllText(file, "PointOfViewControllers0 0\nPointOfViewControllers0 9000\n");
            // After 0 then 9000 only RIGHT may stay set, so the UP from 0 must be cleared.
            Assert.True(PumpUntil(() => directions() == "RIGHT"));
        }

        [Fact]
        public void JoystickEventScalesTheStick()
        {
            var device = Start("Gamepad\nX 65535\nY 0\n");
            JoystickEventArgs stick = null;
            device.Joystick += (s, e) => stick = e;
            // Pins the scaled results: X 65535 must give xVal 129, and Y 0 must give yVal -127.
            Assert.True(PumpUntil(() => stick != null && stick.xVal == 129 && stick.yVal == -127));
        }

        [Fact]
        public void KeyboardEventIsRaised()
        {
            var device = Start("Gamepad\n");
            bool raised = false;
            device.Keyboard += (s, e) => raised = true;
            Assert.True(PumpUntil(() => raised));
        }

        [Fact]
        public void DeviceEventReportsUnplugAndReplug()
        {
            var device = Start("Gamepad\n");
            string state = null;
            device.Device += (s, e) => state = e.state;

            // Deleting the file makes the device read as unplugged, so the Device event must
            // report "error" and connectionCheck must return false.
            File.Delete(file);
            Assert.True(PumpUntil(() => state == "error"));
            Assert.False(device.connectionCheck());

            // Writing the file again plugs the device back in, and state must return to the empty
            // string.
            File.WriteAllText(file, "Gamepad\n");
            Assert.True(PumpUntil(() => state == ""));
            Assert.True(device.connectionCheck());
        }
    }
}
