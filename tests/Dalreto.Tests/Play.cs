using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.DirectX.AudioVideoPlayback;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Dalreto.Tests
{
	// Runs the game as Form1 joins it: the real form and screens on the stand-in device,
	// input and audio, with the art and sound beside the tests.
	sealed class Play : IDisposable
	{
		const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

		public readonly Form1 Form;

		/// <summary>
		/// Set before Form1 reads its input devices. fullscreen is static, so it is cleared before
		/// the form is made.
		/// </summary>
		public Play(bool joystick = false)
		{
			Environment.SetEnvironmentVariable("STANDIN_JOYSTICK", joystick ? "1" : null);
			typeof(Form1).GetField("fullscreen", All).SetValue(null, false);
			Form = new Form1();
			Form.Show();
			// StreamWriter.Null discards the log lines.
			Call(Form, "InitializeGraphics", StreamWriter.Null);
		}

		// Started from the menu with New, the dude landed
		public static Play NewGame()
		{
			Play play = new Play();
			play.Press(Keys.Return);
			play.Frames(60);
			return play;
		}

		public Screen Screen { get { return (Screen)Get(Form, "screen"); } }
		public GameMenu Menu { get { return (GameMenu)Get(Form, "menu"); } }
		public Game Game { get { return (Game)Get(Form, "game"); } }
		public Dude Dude { get { return (Dude)Get(Game, "dude"); } }
		public BlockManager Blocks { get { return (BlockManager)Get(Game, "blockManager"); } }

		// Frames as the form paints them; the device presents at most 60 a second
		public void Frames(int count)
		{
			// Stops once the form is disposed, e.g. after Quit.
			for (int i = 0; i < count && !Form.IsDisposed; i++)
				Call(Form, "OnPaint", (object)null);
		}

		// Held in the window for some frames
		public void Press(Keys key, int frames = 1)
		{
			Call(Form, "OnKeyDown", new KeyEventArgs(key));
			Frames(frames);
			Call(Form, "OnKeyUp", new KeyEventArgs(key));
		}

		// Past Form1's pause for input after a screen switch
		public void Wait()
		{
			// 50 ms beyond the pause, to stay clear of its edge.
			Thread.Sleep((TimeSpan)Get(Form, "inputWait") + TimeSpan.FromMilliseconds(50));
		}

		public void Dispose()
		{
			Form.Dispose();
			// Cleared so the next Play reads the keyboard.
			Environment.SetEnvironmentVariable("STANDIN_JOYSTICK", null);
		}

		public static object Get(object owner, string name)
		{
			return Field(owner, name).GetValue(owner);
		}

		public static void Set(object owner, string name, object value)
		{
			Field(owner, name).SetValue(owner, value);
		}

		public static object Call(object owner, string name, params object[] args)
		{
			// Takes the first method with that name and argument count, so overloads with equal
			// counts are not told apart.
			return owner.GetType().GetMethods(All)
				.First(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(owner, args);
		}

		static FieldInfo Field(object owner, string name)
		{
			Type type = owner.GetType();
			// Private fields of a base type are not listed on the derived type, so this walks up
			// the base types. The name must exist somewhere, or this fails once the types run out.
			while (type.GetField(name, All) == null)
				type = type.BaseType;
			return type.GetField(name, All);
		}

		public static Audio Sound(object owner, string name)
		{
			return (Audio)((SFXManager)Get(owner, "sfx")).sfx[name];
		}

		public static GroundColumn Ground(BlockManager blocks, int column)
		{
			return (GroundColumn)((ArrayList)Get(blocks, "ground"))[column];
		}

		public static ArrayList Falling(BlockManager blocks, int column)
		{
			return (ArrayList)((ArrayList)Get(blocks, "columns"))[column];
		}

		// A block let fall in the column, moved as the game moves its blocks until it is
		// off the column's falling list
		public static Block Drop(BlockManager blocks, Block.BlockTypes type, int column)
		{
			Block block = new Block(type, (Microsoft.DirectX.Direct3D.Device)Get(blocks, "display"), blocks.Level);
			block.Column = column;
			Falling(blocks, column).Add(block);
			// Moves 5 at a time until the block leaves the falling list. A block that never leaves
			// it loops forever.
			while (Falling(blocks, column).Contains(block))
				blocks.MoveBlocks(5);
			return block;
		}
	}
}
