// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX.DirectInput): the keyboard,
// and the stand-in controller listed when STANDIN_JOYSTICK is 1, read the keys held
// in the game's window. Only what Dalreto calls.
namespace Microsoft.DirectX.DirectInput
{
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;

	[Flags]
	public enum CooperativeLevelFlags { NonExclusive = 1, Background = 2 }

	public enum DeviceClass { GameControl }

	public enum EnumDevicesFlags { AttachedOnly }

	public enum DeviceDataFormat { Joystick }

	// The keys that the game reads, each as the window's key code.
	public enum Key
	{
		Back = (int)Keys.Back,
		Return = (int)Keys.Return,
		Escape = (int)Keys.Escape,
		PageDown = (int)Keys.PageDown,
		LeftArrow = (int)Keys.Left,
		UpArrow = (int)Keys.Up,
		RightArrow = (int)Keys.Right,
		DownArrow = (int)Keys.Down
	}

	public static class SystemGuid
	{
		public static readonly Guid Keyboard = Guid.NewGuid();
	}

	public struct DeviceInstance
	{
		public Guid InstanceGuid;
	}

	public static class Manager
	{
		// No game controller is attached, unless STANDIN_JOYSTICK is 1.
		public static DeviceInstance[] GetDevices(DeviceClass deviceClass, EnumDevicesFlags flags)
		{
			if (Environment.GetEnvironmentVariable("STANDIN_JOYSTICK") != "1")
				return new DeviceInstance[0];

			DeviceInstance joystick = new DeviceInstance();
			joystick.InstanceGuid = Guid.NewGuid();
			return new DeviceInstance[] { joystick };
		}
	}

	public class DeviceProperties
	{
		public bool AxisModeAbsolute;
	}

	public class Device
	{
		private readonly HashSet<Keys> held = new HashSet<Keys>();

		public readonly DeviceProperties Properties = new DeviceProperties();

		public Device(Guid deviceGuid)
		{
		}

		// From here on the device follows the keys pressed and released in parent.
		public void SetCooperativeLevel(Control parent, CooperativeLevelFlags flags)
		{
			parent.KeyDown += delegate(object sender, KeyEventArgs e) { held.Add(e.KeyCode); };
			parent.KeyUp += delegate(object sender, KeyEventArgs e) { held.Remove(e.KeyCode); };
		}

		public void SetDataFormat(DeviceDataFormat format)
		{
		}

		public void Acquire()
		{
		}

		public KeyboardState GetCurrentKeyboardState()
		{
			return new KeyboardState(new HashSet<Keys>(held));
		}

		// A and D put X at its ends, W and S put Y there (the middle with neither);
		// keys 0 to 9 hold buttons 0 to 9.
		public JoystickState CurrentJoystickState
		{
			get
			{
				byte[] buttons = new byte[32];

				for (int i = 0; i < 10; i++)
					if (held.Contains(Keys.D0 + i))
						buttons[i] = 128;

				return new JoystickState(Axis(Keys.A, Keys.D), Axis(Keys.W, Keys.S), buttons);
			}
		}

		private int Axis(Keys low, Keys high)
		{
			if (held.Contains(low))
				return 0;
			if (held.Contains(high))
				return 65535;
			return 32767;
		}
	}

	public class KeyboardState
	{
		private readonly HashSet<Keys> held;

		internal KeyboardState(HashSet<Keys> held)
		{
			this.held = held;
		}

		public bool this[Key key]
		{
			get { return held.Contains((Keys)key); }
		}
	}

	public struct JoystickState
	{
		public readonly int X, Y;
		private readonly byte[] buttons;

		internal JoystickState(int x, int y, byte[] buttons)
		{
			X = x;
			Y = y;
			this.buttons = buttons;
		}

		public byte[] GetButtons()
		{
			return buttons;
		}
	}
}
