// Stand-in for SharpDX.DirectInput and the device behind it, with only what GamepadDevice calls.
// The device is the text file named by the environment variable DIRECTINPUT_DEVICE:
// first line its type and force-feedback effects, then one buffered update a line (see README.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace SharpDX.DirectInput
{
    public enum DeviceType { Gamepad, Joystick }

    public enum DeviceEnumerationFlags { AllDevices }

    public enum JoystickOffset
    {
        X, Y, PointOfViewControllers0,
        Buttons0, Buttons1, Buttons2, Buttons3, Buttons4, Buttons5,
        Buttons6, Buttons7, Buttons8, Buttons9, Buttons10, Buttons11
    }

    public class DeviceInstance
    {
        public Guid InstanceGuid { get; set; }
    }

    public class EffectInfo
    {
        public string Name { get; set; }
    }

    public struct JoystickUpdate
    {
        public JoystickOffset Offset { get; set; }
        public int Value { get; set; }
    }

    public class DeviceProperties
    {
        public int BufferSize { get; set; }
    }

    public class DirectInput
    {
        internal int read; // Update lines handed out since the device was plugged in
        internal int unplugs; // Times the device was found unplugged: each one loses its acquisition

        // The device file's lines, or null when nothing is attached
        internal string[] ReadDevice()
        {
            string file = Environment.GetEnvironmentVariable("DIRECTINPUT_DEVICE");
            try
            {
                if (!string.IsNullOrEmpty(file))
                {
                    string[] lines = File.ReadAllLines(file);
                    return lines.Length > 0 ? lines : new[] { "" };
                }
            }
            catch (IOException)
            {
            }
            read = 0; // Unplugged: the buffer starts again at the next plug in
            unplugs++;
            return null;
        }

        // The same file gives the same device
        static Guid DeviceGuid()
        {
            string file = Path.GetFullPath(Environment.GetEnvironmentVariable("DIRECTINPUT_DEVICE"));
            return new Guid(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(file)));
        }

        public IList<DeviceInstance> GetDevices(DeviceType deviceType, DeviceEnumerationFlags enumFlags)
        {
            var devices = new List<DeviceInstance>();
            string[] lines = ReadDevice();
            if (lines != null && lines[0].Split(' ')[0] == deviceType.ToString())
            {
                devices.Add(new DeviceInstance { InstanceGuid = DeviceGuid() });
            }
            return devices;
        }

        public bool IsDeviceAttached(Guid instanceGuid)
        {
            return ReadDevice() != null && instanceGuid == DeviceGuid();
        }
    }

    public abstract class Device
    {
        public DeviceProperties Properties { get; } = new DeviceProperties();

        /// <summary>
        /// The stub does nothing here, while SharpDX asks DirectInput for access to the device.
        /// </summary>
        public virtual void Acquire() // The file needs no exclusive access
        {
        }
    }

    public class Joystick : Device
    {
        DirectInput directInput;
        /// <summary>
        /// This grows without bound, while DirectInput keeps at most Properties.BufferSize updates.
        /// </summary>
        List<JoystickUpdate> buffer = new List<JoystickUpdate>();
        int acquired = -1; // directInput.unplugs when last acquired

        /// <summary>
        /// The stub ignores deviceGuid, while SharpDX opens the device it names.
        /// </summary>
        public Joystick(DirectInput directInput, Guid deviceGuid)
        {
            this.directInput = directInput;
        }

        public IList<EffectInfo> GetEffects()
        {
            string[] lines = directInput.ReadDevice() ?? new[] { "" };
            return lines[0].Split(' ').Skip(1).Select(name => new EffectInfo { Name = name }).ToList();
        }

        // Acquired until the device is next unplugged
        public override void Acquire()
        {
            acquired = directInput.unplugs;
        }

        // Move the update lines not read yet into the buffer
        public void Poll()
        {
            string[] lines = directInput.ReadDevice();
            if (acquired != directInput.unplugs)
            {
                // The stub throws InvalidOperationException where SharpDX throws SharpDXException.
                throw new InvalidOperationException("Input lost: the device is not acquired.");
            }
            for (; directInput.read < lines.Length - 1; directInput.read++)
            {
                string[] update = lines[directInput.read + 1].Split(' ');
                buffer.Add(new JoystickUpdate
                {
                    Offset = (JoystickOffset)Enum.Parse(typeof(JoystickOffset), update[0]),
                    Value = int.Parse(update[1])
                });
            }
        }

        public JoystickUpdate[] GetBufferedData()
        {
            JoystickUpdate[] datas = buffer.ToArray();
            buffer.Clear();
            return datas;
        }
    }

    public class Keyboard : Device
    {
        public Keyboard(DirectInput directInput)
        {
        }
    }
}
