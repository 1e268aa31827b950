// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX.Direct3D with D3DX sprites,
// textures and fonts): the device draws with System.Drawing into a back-buffer
// bitmap and Present copies it onto the window. Only what Dalreto calls.
namespace Microsoft.DirectX.Direct3D
{
	using System;
	using System.Diagnostics;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.Threading;
	using System.Windows.Forms;
	using Matrix = Microsoft.DirectX.Matrix;

	public enum DeviceType { Hardware }

	[Flags]
	public enum CreateFlags { SoftwareVertexProcessing = 1, HardwareVertexProcessing = 2, PureDevice = 4 }

	public enum SwapEffect { Discard }

	public enum Format { Unknown, X8R8G8B8, A8R8G8B8, A16B16G16R16 }

	public enum DepthFormat { D16 }

	public enum Cull { None }

	[Flags]
	public enum ClearFlags { Target = 1, ZBuffer = 2 }

	public enum Usage { None }

	public enum Pool { Managed }

	public enum Filter { Point }

	public enum SpriteFlags { AlphaBlend }

	public enum DrawTextFormat { NoClip }

	public class PresentParameters
	{
		public SwapEffect SwapEffect;
		public Format BackBufferFormat;
		public DepthFormat AutoDepthStencilFormat;
		public bool EnableAutoDepthStencil;
		public bool Windowed;
		public int BackBufferWidth, BackBufferHeight;
	}

	// One adapter, which takes any device type and has neither hardware
	// transform and lighting nor a pure device.
	public static class Manager
	{
		public static readonly AdapterList Adapters = new AdapterList();

		public static bool CheckDeviceType(int adapter, DeviceType checkType, Format displayFormat,
			Format backBufferFormat, bool windowed)
		{
			return true;
		}

		public static Caps GetDeviceCaps(int adapter, DeviceType deviceType)
		{
			return new Caps();
		}
	}

	public class AdapterList
	{
		private readonly AdapterInformation[] adapters = { new AdapterInformation() };

		public AdapterInformation this[int index]
		{
			get { return adapters[index]; }
		}

		public AdapterInformation Default
		{
			get { return adapters[0]; }
		}
	}

	public class AdapterInformation
	{
		public int Adapter
		{
			get { return 0; }
		}

		public DisplayMode CurrentDisplayMode
		{
			get { return new DisplayMode(); }
		}
	}

	public struct DisplayMode
	{
		public Format Format
		{
			get { return Format.X8R8G8B8; }
		}
	}

	public struct Caps
	{
		public DeviceCaps DeviceCaps
		{
			get { return new DeviceCaps(); }
		}
	}

	public struct DeviceCaps
	{
		public bool SupportsHardwareTransformAndLight
		{
			get { return false; }
		}

		public bool SupportsPureDevice
		{
			get { return false; }
		}
	}

	// Kept for the game to set; nothing here reads them.
	public class RenderStates
	{
		public Cull CullMode;
		public bool Lighting;
	}

	public class Transforms
	{
		public Matrix World;
	}

	public class Device
	{
		private readonly Control control;
		private readonly Bitmap backBuffer;
		internal readonly Graphics Canvas;
		private readonly Stopwatch refresh = Stopwatch.StartNew();

		public readonly RenderStates RenderState = new RenderStates();
		public readonly Transforms Transform = new Transforms();

		// Never raised: the back buffer is never lost.
		public event EventHandler DeviceReset;

		public Device(int adapter, DeviceType deviceType, Control renderWindow, CreateFlags behaviorFlags,
			PresentParameters presentationParameters)
		{
			control = renderWindow;

			// Full screen is pictured as the form moved to the screen's top-left corner.
			if (!presentationParameters.Windowed)
				control.TopLevelControl.Location = Point.Empty;

			backBuffer = new Bitmap(control.ClientSize.Width, control.ClientSize.Height,
				PixelFormat.Format32bppPArgb);
			Canvas = Graphics.FromImage(backBuffer);
			Canvas.InterpolationMode = InterpolationMode.NearestNeighbor;
		}

		public void Clear(ClearFlags flags, Color color, float zdepth, int stencil)
		{
			Canvas.Clear(color);
		}

		public void BeginScene()
		{
		}

		public void EndScene()
		{
		}

		// Shows the back buffer at the next refresh of a 60 Hz display.
		public void Present()
		{
			int wait = 1000 / 60 - (int)refresh.ElapsedMilliseconds;

			if (wait > 0)
				Thread.Sleep(wait);
			refresh.Restart();

			if (control.IsDisposed)
				return;

			using (Graphics g = control.CreateGraphics())
				g.DrawImageUnscaled(backBuffer, 0, 0);
		}
	}

	public class Texture
	{
		internal readonly Bitmap Image;

		internal Texture(Bitmap image)
		{
			Image = image;
		}
	}

	public static class TextureLoader
	{
		// Loads the image scaled to width x height with point filtering; a
		// missing file throws FileNotFoundException.
		public static Texture FromFile(Device device, string srcFile, int width, int height, int mipLevels,
			Usage usage, Format format, Pool pool, Filter filter, Filter mipFilter, int colorKey)
		{
			Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppPArgb);

			using (Image image = Image.FromFile(srcFile))
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				g.InterpolationMode = InterpolationMode.NearestNeighbor;
				g.DrawImage(image, new Rectangle(0, 0, width, height));
			}

			return new Texture(bitmap);
		}
	}

	public class Sprite : IDisposable
	{
		private readonly Device device;
		private Matrix transform = Matrix.Translation(0, 0, 0);

		public Sprite(Device device)
		{
			this.device = device;
		}

		public Matrix Transform
		{
			get { return transform; }
			set { transform = value; }
		}

		public void Begin(SpriteFlags flags)
		{
		}

		// Draws the source rectangle (the whole texture when empty) with its corner
		// at position minus center, through Transform, the colour's alpha as opacity.
		public void Draw(Texture srcTexture, Rectangle srcRectangle, Vector3 center, Vector3 position, Color color)
		{
			Rectangle source = srcRectangle.IsEmpty ?
				new Rectangle(Point.Empty, srcTexture.Image.Size) : srcRectangle;
			Rectangle destination = new Rectangle((int)(position.X - center.X), (int)(position.Y - center.Y),
				source.Width, source.Height);
			ImageAttributes attributes = null;

			if (color.A < 255)
			{
				attributes = new ImageAttributes();
				attributes.SetColorMatrix(new ColorMatrix { Matrix33 = color.A / 255f });
			}

			using (System.Drawing.Drawing2D.Matrix m = transform.ToDrawing())
				device.Canvas.Transform = m;
			device.Canvas.DrawImage(srcTexture.Image, destination, source.X, source.Y, source.Width, source.Height,
				GraphicsUnit.Pixel, attributes);
			device.Canvas.ResetTransform();

			if (attributes != null)
				attributes.Dispose();
		}

		public void End()
		{
		}

		public void Dispose()
		{
		}
	}

	public class Font
	{
		private readonly Device device;
		private readonly System.Drawing.Font font;

		public Font(Device device, System.Drawing.Font font)
		{
			this.device = device;
			this.font = font;
		}

		// NoClip, the one format the game asks for: the text starts at the
		// rectangle's corner and is not cut at its edges.
		public void DrawText(Sprite sprite, string text, Rectangle rect, DrawTextFormat format, Color color)
		{
			using (SolidBrush brush = new SolidBrush(color))
				device.Canvas.DrawString(text, font, brush, rect.Location);
		}
	}
}
