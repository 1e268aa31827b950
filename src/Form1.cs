namespace Dalreto
{
	using System;
	using System.IO;
	using System.Drawing;
	using System.Windows.Forms;
	using Microsoft.DirectX;
	using Microsoft.DirectX.Direct3D;
	using Microsoft.DirectX.DirectInput;
	using _Drawing = System.Drawing; 

	/// <summary>
	/// Owns the Direct3D and DirectInput devices and the screens. The screen held in "screen" gets
	/// every paint, input read and form event, so it must be set before the form starts painting.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;

		// The device for direct input
		Microsoft.DirectX.DirectInput.Device keyb, joystick;

		// The device for direct3d has been "moved" to be global
		Microsoft.DirectX.Direct3D.Device d3dDevice; 

		private _Drawing.Size screenSize;
		private Screen screen;

		// Game of course
		Screen game, menu;

		/// <summary>
		/// Static because Main sets it before any form exists. InitializeGraphics reads it once.
		/// </summary>
		private static bool fullscreen;

		/// <summary>
		/// Starts at DateTime.MinValue, so input is read from the first frame.
		/// </summary>
		private DateTime lastSwitch;
		private TimeSpan inputWait;
		/// <summary>
		/// The level being played when the game was lost or left. Continue starts there.
		/// </summary>
		private int lastLevel = 0;

		public Form1()
		{
			InitializeComponent();

			// Mono would scale the designer's size to its own font: keep 800x600
			this.AutoScaleMode = AutoScaleMode.None;

			screenSize = new _Drawing.Size(800, 600);

			// Wait after a screen switch, so that the key that switched acts only once
			inputWait = TimeSpan.FromMilliseconds(500);

			// Direct3D paints the whole form
			this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.Opaque, true);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(800, 600);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.KeyPreview = true;
			this.Location = new System.Drawing.Point(200, 200);
			this.Name = "Form1";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Form1";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyDown);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form1_MouseDown);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Form1_Closing);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyUp);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form1_MouseMove);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args) 
		{
			// Default full screen
			fullscreen = true;

			// Only a single argument of "full" or "windowed" counts. Anything else keeps full
			// screen.
			if (args.Length == 1)
			{
				if (args[0] == "full")
					fullscreen = true;
				else if (args[0] == "windowed")
					fullscreen = false;
			}

			StreamWriter w = null;

			using (Form1 frm = new Form1())
			{
				frm.Show();

				try
				{
					// Overwritten on each run, in the current directory.
					w = new StreamWriter("log.txt", false, System.Text.Encoding.Default);

					// DirectX errors are caught and logged inside. Only other exceptions reach the
					// catch below.
					frm.InitializeGraphics(w);					

					Application.Run(frm);
				}
				catch (Exception e)
				{
					if (w != null)
						w.WriteLine(e.ToString());
				}
				finally
				{
					if (w != null)
					{
						w.Flush();
						w.Close();
					}
				}
			}

			Application.Exit();
		}

		private void InitializeGraphics(StreamWriter w)
		{
			try
			{
				w.WriteLine("Initializing keyboard input.");
				InitializeInput();

				PresentParameters presentParams = new PresentParameters();
				presentParams.SwapEffect = SwapEffect.Discard;
				// Unknown takes the display's format in a window. Full screen replaces it with the
				// adapter format below.
				presentParams.BackBufferFormat = Format.Unknown;
				// 16-bit depth buffer, cleared to 1.0 every frame in OnPaint.
				presentParams.AutoDepthStencilFormat = DepthFormat.D16;
				presentParams.EnableAutoDepthStencil = true;  // Enable z-buffer

				// Get the current adapter mode
				Format adapterFormat =  
					Microsoft.DirectX.Direct3D.Manager.Adapters[0].CurrentDisplayMode.Format;

				// Test for supported hardware device
				if (fullscreen)
				{
					// Full screen needs a hardware device on the current display format. Otherwise
					// the game falls back to a window.
					if (Microsoft.DirectX.Direct3D.Manager.CheckDeviceType(0, Microsoft.DirectX.Direct3D.DeviceType.Hardware,
						adapterFormat, adapterFormat, false))
					{
						presentParams.Windowed = false;
						presentParams.BackBufferFormat = adapterFormat; 
						// Full screen switches the display to 800x600.
						presentParams.BackBufferWidth = screenSize.Width;
						presentParams.BackBufferHeight = screenSize.Height;
					}
					else
					{
						presentParams.Windowed = true;
					}
				}
				else
				{
					presentParams.Windowed = true;
				}

				int adapter = Microsoft.DirectX.Direct3D.Manager.Adapters.Default.Adapter;
				// Hardware vertex processing is used only when the card does transform and
				// lighting.
				CreateFlags createFlags = CreateFlags.SoftwareVertexProcessing;
				Microsoft.DirectX.Direct3D.Caps caps = Microsoft.DirectX.Direct3D.Manager.GetDeviceCaps(adapter, Microsoft.DirectX.Direct3D.DeviceType.Hardware);

				if(caps.DeviceCaps.SupportsHardwareTransformAndLight)
					createFlags = CreateFlags.HardwareVertexProcessing;
					
				if(caps.DeviceCaps.SupportsPureDevice)
					createFlags |= CreateFlags.PureDevice;	

				w.WriteLine("Creating device.");
				d3dDevice = new Microsoft.DirectX.Direct3D.Device(0, Microsoft.DirectX.Direct3D.DeviceType.Hardware, this, createFlags,
					presentParams);			

				// A reset discards render states. OnResetDevice sets them again and resets the
				// screen.
				d3dDevice.DeviceReset += new System.EventHandler(this.OnResetDevice);

				w.WriteLine("Initializing game menu.");
				menu = new GameMenu(d3dDevice, screenSize);
				menu.Initialize();

				w.WriteLine("Initializing game.");
				game = new Game(d3dDevice);
				game.Initialize();

				// Must come before OnResetDevice, which resets the current screen.
				screen = menu;
				
				w.WriteLine("Resetting data.");
				// The event fires only on a later reset, so the first setup is run by hand.
				this.OnResetDevice(d3dDevice, null);

				w.WriteLine("Starting menu.");
				screen.Start();
			}
			catch(DirectXException e)
			{
				w.WriteLine(e); 
			}
		}

		/// <summary>
		/// sender must be the Direct3D device.
		/// </summary>
		public void OnResetDevice(object sender, System.EventArgs e)
		{
			Microsoft.DirectX.Direct3D.Device dev = (Microsoft.DirectX.Direct3D.Device) sender;

			// Turn off culling, so we see the front and back of the triangle
			dev.RenderState.CullMode = Cull.None;

			// Turn off D3D lighting, since we are providing our own vertex colors
			dev.RenderState.Lighting = false;

			screen.Reset();
		}

		/// <summary>
		/// The game loop. Each paint draws one frame and Invalidate queues the next. Screen
		/// switches happen after the old screen has painted, so a new screen first draws on the
		/// following frame.
		/// </summary>
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			d3dDevice.Clear(ClearFlags.Target | ClearFlags.ZBuffer, _Drawing.Color.Blue,
				1.0f, 0);
			d3dDevice.BeginScene();

			d3dDevice.Transform.World = Matrix.Translation(0, 0, 5);		

			// Read input
			ReadInput();			

			// Paint the current screen
			screen.Paint();			

			// Check if the screen has stopped running
			if (screen.Running() == false)
			{
				// Starts the input pause, so the key that ended this screen is not read by the
				// next one.
				lastSwitch = DateTime.Now;

				if (screen is Game)
				{
					Game g = (Game)screen;

					g.Stop();

					if (g.Win)
					{
						// After the last level a new Credits screen is built each time.
						if (g.Level < g.numLevels)
						{
							// The level is raised before the game is rebuilt.
							g.Level++;
							g.Stop();
							g.Initialize();
							g.Reset();
							g.Start();						
						}
						else
						{
							screen = new Credits(d3dDevice);
							screen.Initialize();
							screen.Reset();
							screen.Start();
						}
					}
					else
					{
						// The cursor is hidden while a game runs and shown again only back at the
						// menu.
						Cursor.Show();
						// Reached on a loss and on Escape, since both leave Win false.
						lastLevel = g.Level;
						screen = menu;
						screen.Reset();
						screen.Start();
					}
				}
				else if (screen is GameMenu)
				{
					GameMenu g = (GameMenu)screen;

					switch(g.MenuChoice)
					{
						case GameMenu.MenuChoices.New:
							Cursor.Hide();
							screen = game;
							screen.Reset();
							((Game)screen).Level = 1;
							screen.Initialize();						
							screen.Start();
							break;

						case GameMenu.MenuChoices.Continue:
							Cursor.Hide();
							screen = game;
							screen.Reset();
							((Game)screen).Level = lastLevel;
							screen.Initialize();
							screen.Start();
							break;

						case GameMenu.MenuChoices.Quit:
							this.Close();
							break;

					}
				}
			}
			
			d3dDevice.EndScene();
			d3dDevice.Present();
			this.Invalidate();
		}

		public void InitializeInput()
		{
			// Keyboard
			keyb = new Microsoft.DirectX.DirectInput.Device(SystemGuid.Keyboard);
			// Background and non-exclusive: the keyboard is read even without focus and stays
			// usable by other programs.
			keyb.SetCooperativeLevel(this, CooperativeLevelFlags.Background | 
				CooperativeLevelFlags.NonExclusive);
			keyb.Acquire();

			// Joysticks
			foreach (DeviceInstance device in 
				Microsoft.DirectX.DirectInput.Manager.GetDevices(DeviceClass.GameControl, 
				EnumDevicesFlags.AttachedOnly))
			{
				// Device constructor takes a guid, the instance gets the guid
				joystick = new Microsoft.DirectX.DirectInput.Device(device.InstanceGuid);
				// Only the first attached game controller is used.
				break;
			}

			// With no controller, input comes from the keyboard alone.
			if (joystick == null)
			{
				return;
			}

			// Set the data format to the c_dfDIJoystick pre-defined format.
			joystick.SetDataFormat(DeviceDataFormat.Joystick);

			// Set the cooperative level for this instance of the joystick object.
			joystick.SetCooperativeLevel(this, CooperativeLevelFlags.NonExclusive 
				| CooperativeLevelFlags.Background);

			// Absolute axes report positions. GameMenu treats 0 and 65535 as the ends of the
			// stick's travel.
			joystick.Properties.AxisModeAbsolute = true;

			// Make sure that DirectInput has absolutely control over the use of the joystick.
			joystick.Acquire();
		}

		/// <summary>
		/// Ignores all input for inputWait after a screen switch. With a controller the keyboard
		/// state is never polled; buttons 9, 5 and 4 take the roles of Escape, Backspace and
		/// PageDown.
		/// </summary>
		private void ReadInput()
		{
			if (DateTime.Now.Subtract(lastSwitch) < inputWait)
				return;
			
			if (joystick != null)
			{
				// Read the button
				byte[] buttons = joystick.CurrentJoystickState.GetButtons();

				// 128 is the pressed bit of a DirectInput button byte.
				if (buttons[9] == 128)
				{
					// Menu or credits
					if (screen is GameMenu || screen is Credits)
						this.Close();
					else // Game
						screen.Stop();
				}

				if (buttons[5] == 128)
				{
					if (screen is Game)
					{
						Game g = (Game)screen;
						g.Stop();
						g.Initialize();
						g.Reset();
						g.Start();
					}
				}

				if (buttons[4] == 128)
				{
					if (screen is Game)
					{
						Game g = (Game)screen;
						g.Win = true;
						g.Stop();
					}
				}

				// Forward joystick state
				screen.JoystickState(joystick.CurrentJoystickState);

				return;
			}
			
	
			// Check the state of the keyboard			
			KeyboardState ks = keyb.GetCurrentKeyboardState();

			// Check if escape is pressed
			if (ks[Key.Escape])
			{
				// Menu or credits
				if (screen is GameMenu || screen is Credits)
					this.Close();
				else // Game
					screen.Stop();
			}

			// Reset level
			if (ks[Key.Back])
			{
				if (screen is Game)
				{
					Game g = (Game)screen;
					g.Stop();
					g.Initialize();
					g.Reset();
					g.Start();
				}
			}

			// Quick 'win'
			if (ks[Key.PageDown])
			{
				if (screen is Game)
				{
					Game g = (Game)screen;
					g.Win = true;
					g.Stop();
				}
			}

			// Sent every frame, so a held key acts again on each frame until released.
			screen.KeyboardState(ks);
		}

		private void Form1_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			screen.KeyDown(sender, e);
		}

		private void Form1_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			screen.KeyUp(sender, e);
		}

		/// <summary>
		/// Stops the current screen as the form closes.
		/// </summary>
		private void Form1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			screen.Stop();
		}

		private void EndGame() 
		{
		}

		private void Form1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			screen.MouseDown(sender, e);
		}

		private void Form1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			screen.MouseMove(sender, e);
		}
	}
}
