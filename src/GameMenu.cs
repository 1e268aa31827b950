/*
 * Shows the title menu and lets the player pick an entry by keyboard, joystick or mouse.
 * textures[0] is drawn at vectors[0], and every move copies the selected entry's position into
 * that slot, so it follows the selection. The selected index is cast straight to MenuChoices, so
 * entry 1 is New, 2 Continue, 3 Options and 4 Quit. Confirming stores that choice, which makes
 * Running return false; the form then reads MenuChoice and calls Reset to go back to Waiting.
 */
namespace Dalreto
{
	using System.Windows.Forms;
	using Microsoft.DirectX;
	using Microsoft.DirectX.Direct3D;
	using Microsoft.DirectX.DirectInput;
	using _Drawing = System.Drawing; 

	public partial class GameMenu : Screen
	{
		/// <summary>
		/// Values line up with texture indices; Waiting is index 0, which the Up and Down wrapping
		/// never selects.
		/// </summary>
		public enum MenuChoices {Waiting, New, Continue, Options, Quit};

		private Microsoft.DirectX.Direct3D.Device device;
		private Texture background, title;
		/// <summary>
		/// Center is the sprite origin for the background and title; the menu entries are drawn
		/// with no origin.
		/// </summary>
		private Vector3 Center = new Vector3 (0f, 0f, -5f), 
			BackgroundVector, titleVector;
		private Texture[] textures;
		private Vector3[] vectors;
		private _Drawing.Rectangle[] rectangles;
		private Microsoft.DirectX.Direct3D.Font font36, font24;
		private _Drawing.Size screenSize;
		public MenuChoices MenuChoice;
		/// <summary>
		/// Index of the highlighted entry; its value becomes the MenuChoice when a choice is
		/// confirmed.
		/// </summary>
		private int selectedIndex;
		private SFXManager sfx;

		public void Paint()
		{
			using (Sprite s = new Sprite(device))
			{
				s.Begin(SpriteFlags.AlphaBlend);
				s.Draw(background, _Drawing.Rectangle.Empty, 
					Center, BackgroundVector, 
					_Drawing.Color.FromArgb(255, 255, 255, 255));
				s.Draw(title, _Drawing.Rectangle.Empty, Center, titleVector, 
					_Drawing.Color.FromArgb(255, 255, 255, 255));

				// Draw menu choices
				for (int i = 0; i < textures.Length; i++) 
				{			
					s.Draw(textures[i],
						_Drawing.Rectangle.Empty, 
						Vector3.Empty, vectors[i],
						_Drawing.Color.FromArgb(255, 255, 255, 255));
				}

				s.End();
			}
		}

		public void Reset()
		{
			MenuChoice = MenuChoices.Waiting;
		}

		public void JoystickState(JoystickState joy)
		{
			byte[] buttons = joy.GetButtons();

			// A button reads 128 while held; buttons 0, 1 and 9 confirm the highlighted entry.
			if (buttons[0] == 128 || buttons[1] == 128 || buttons[9] == 128)
				MenuChoice=(MenuChoices)selectedIndex;

			// With absolute axis mode the Y axis spans 0 to 65535, so only its two ends move the
			// selection, reusing the key handler.
			if (joy.Y == 0)
			{
				KeyUp(null, new KeyEventArgs(Keys.Up));
			}
			else if (joy.Y == 65535)
			{			
				KeyUp(null, new KeyEventArgs(Keys.Down));
			}
		}

		public void KeyboardState(KeyboardState ks)
		{
			if (ks[Key.Return])
				MenuChoice=(MenuChoices)selectedIndex;
		}

		public void KeyDown(object sender, KeyEventArgs e)
		{
		}

		public void KeyUp(object sender, KeyEventArgs e)
		{
			switch(e.KeyCode)
			{
				case Keys.Up:

					selectedIndex--;

					// Wraps past the top to the last entry, skipping 0: with 5 textures, 1 goes to
					// 0 and then to 4.
					if (selectedIndex <= 0)
						selectedIndex = textures.Length-1;

					vectors[0] = vectors[selectedIndex];

					break;

				case Keys.Down:

					selectedIndex++;

					// Wraps past the bottom back to 1: with 5 textures, 4 goes to 5 and then to 1.
					if(selectedIndex >= textures.Length)
						selectedIndex = 1;

					vectors[0] = vectors[selectedIndex];
					break;

			}
		}

		public void MouseDown(object sender, MouseEventArgs e)
		{	
			MenuChoice = (MenuChoices)selectedIndex;
		}

		public void MouseMove(object sender, MouseEventArgs e)
		{
			_Drawing.Rectangle r = new _Drawing.Rectangle(e.X, 
				e.Y, 1, 1);

			// rectangles[i] is the hit area of entry i+1, since index 0 is the moving highlight
			// slot.
			for (int i = 0; i < rectangles.Length ;i++)
			{								
				if (r.IntersectsWith(rectangles[i]))
				{
					vectors[0] = vectors[i+1];

					// Set the number they're on
					selectedIndex = i + 1;
				}
			}
		}

		public void Stop(){}

		public void Start()
		{
			sfx.PlaySFX("introvoice");
		}

		public bool Running()
		{
			// The menu keeps running until some input sets a choice other than Waiting.
			if (MenuChoice != MenuChoices.Waiting)
				return false;
			else
				return true;
		}

		private void SetStatus()
		{
		}
	}
}
