/*
 * Contract for each screen the form shows: the form calls Paint every frame, forwards input, and
 * switches screens once Running returns false.
 */
namespace Dalreto
{
	using System;
	using System.Windows.Forms;
	using Microsoft.DirectX.DirectInput;

	public interface Screen
	{
		void Initialize();

		void Paint();

		void Reset();

		void KeyboardState(KeyboardState ks);

		void JoystickState(JoystickState js);

		void KeyDown(Object sender, KeyEventArgs e);

		void KeyUp(Object sender, KeyEventArgs e);

		void MouseDown(Object sender, MouseEventArgs e);

		void MouseMove(Object sender, MouseEventArgs e);
		
		void Stop();

		void Start();

		bool Running();
	}
}
