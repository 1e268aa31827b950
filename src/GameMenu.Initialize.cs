/*
 * Builds the main menu's art and layout for a given Direct3D device and screen size. Initialize
 * loads a full-screen background, a title and one texture per menu choice, places the choices in a
 * centred column and records each one's screen rectangle for mouse hits. A separate highlight
 * texture is kept in slot 0 and moved to the selected item's position. LoadTexture reads every
 * image from a menuImages folder beside the program.
 */
namespace Dalreto
{
	using System.IO;
	using Microsoft.DirectX;
	using Microsoft.DirectX.Direct3D;
	using _Drawing = System.Drawing;

	public partial class GameMenu
	{
		/// <summary>
		/// Only stores the device and screen size; Initialize, called afterwards, does all the
		/// texture loading with this device.
		/// </summary>
		public GameMenu(Microsoft.DirectX.Direct3D.Device device, _Drawing.Size screenSize)
		{
			this.device = device;
			this.screenSize = screenSize;
		}

		public void Initialize()
		{
			background = LoadTexture("background.png", screenSize.Width, screenSize.Height);
			title = LoadTexture("title.png", 600, 150);
			// The title is centred horizontally: on an 800-wide screen the 600-wide title starts
			// at x 100.
			titleVector = new Vector3((screenSize.Width - 600) / 2, 60f, 0f);

			// textures[0] is the highlight, which follows the selection; the items
			// follow in MenuChoices order, since the selected index is the choice
			textures = new Texture[5];
			vectors = new Vector3[5];
			rectangles = new _Drawing.Rectangle[4];
			textures[0] = LoadTexture("highlight.png", 220, 60);

			for (int i = 1; i < textures.Length; i++)
			{
				textures[i] = LoadTexture((MenuChoices)i + ".png", 200, 50);
				// Items sit 70 apart, from y 270 for i = 1 down to y 480 for i = 4, centred like
				// the title.
				vectors[i] = new Vector3((screenSize.Width - 200) / 2, 200f + i * 70f, 0f);
				// Rectangles are shifted down one index, so rectangles[3] is the hit box of item
				// 4.
				rectangles[i - 1] = new _Drawing.Rectangle((int)vectors[i].X, (int)vectors[i].Y, 200, 50);
			}

			selectedIndex = (int)MenuChoices.New;
			vectors[0] = vectors[selectedIndex];

			sfx = new SFXManager();
		}

		private Texture LoadTexture(string file, int width, int height)
		{
			string path = Path.Combine(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "menuImages"), file);

			// Scales the image to the given size, with one mip level, an alpha channel, the
			// managed pool, point filtering and colour keying off (key 0).
			return TextureLoader.FromFile(device, path, width, height, 1, Usage.None, Format.A8R8G8B8,
				Pool.Managed, Filter.Point, Filter.Point, 0);
		}
	}
}
