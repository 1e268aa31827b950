/*
 * Shows a full-screen credits picture as one Screen of the game. Initialize loads the image as an
 * 800 by 600 texture, and Paint draws it with an alpha-blended sprite at BackgroundVector, which
 * is never assigned and stays at the zero vector. The input handlers, Reset, Start and Stop have
 * empty bodies, and Running always returns true.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.DirectInput;


namespace Dalreto
{
	public class Credits: Screen 
	{
        private Texture background;
        private Microsoft.DirectX.Direct3D.Device device;

        private Vector3 Center;
        private Vector3 BackgroundVector;

        public Credits(Microsoft.DirectX.Direct3D.Device device)
        {
            this.device = device;
        }

		
		/// <summary>
		/// Initialize must run before Paint, because background stays unassigned until it does. The
		/// picture is read from menuImages/credits.jpg under the application's base directory.
		/// </summary>
		public void Initialize () 
		{
            //Set background Image
            string titleFile = Path.Combine ( Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "menuImages"), "credits.jpg");
		
            this.background = TextureLoader.FromFile
                (device,
                titleFile,
                800,
                600,
                1,
                Microsoft.DirectX.Direct3D.Usage.None,
                Format.A16B16G16R16,
                Pool.Managed,
                Filter.Point,
                Filter.Point,
                0);
		
        }
		
        /// <summary>
        /// A new Sprite is created and disposed on each call, and the texture is drawn in full
        /// white, so its colours are unchanged.
        /// </summary>
        public void Paint()
        {
            using (Sprite d = new Sprite(device))
            {
                d.Begin(SpriteFlags.AlphaBlend);

                d.Draw(this.background,
                        Rectangle.Empty,
                        Center,
                        BackgroundVector,
                        Color.FromArgb(255, 255, 255, 255));
                d.End();
            }
            
		}
		
		public void Reset()
		{
        
        }
		
		public void KeyboardState ( KeyboardState ks)
		{
		}
		
        public void JoystickState ( JoystickState js)
		{
		}
		
		public void KeyDown ( object sender, KeyEventArgs e)
		{
		}
		
		public void KeyUp ( object sender, KeyEventArgs e )
		{
        }
		
		public void MouseDown ( object sender, MouseEventArgs e )
		{
        }
		
		public void MouseMove( object sender, MouseEventArgs e )
		{
        }
		
		public void Stop()
		{
		
		}
		
		public void Start()
		{
      
        }

        public bool Running()
        {
             return true;
        }
	}
}
