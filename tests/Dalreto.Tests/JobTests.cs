/*
 * Drives the whole game through Form1 to check each job a player sees. The menu, level start and
 * continue, falling and stacking blocks, losing lives, winning levels through to the credits, the
 * key bindings, joystick input and sounds are each covered. Most tests build a Play, press keys
 * and paint frames, then read private fields by reflection to check where the game ended up. One
 * test instead runs Form1's Main and closes the form once its message loop goes idle.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using static Dalreto.Tests.Play;

namespace Dalreto.Tests
{
	// One test for each job of the game, through Form1 and its screens
	public class JobTests
	{
		// Held, the first key walks the dude right; the second lifts him off the ground
		static void WalkAndJump(Play play, Keys walk, Keys jump)
		{
			// Reads the dude once, so the checks follow this object even though the game may
			// replace it.
			Dude dude = play.Dude;
			int x = dude.Position.X;
			// Holding the key for ten frames must move him right.
			play.Press(walk, 10);
			Assert.True(dude.Position.X > x);
			play.Press(jump);
			play.Frames(5);
			// 1150 is where he stands on flat ground, so any smaller Y means he has left it.
			Assert.True(dude.Position.Y < 1150);
		}

		[Fact]
		public void Start_builds_the_screens_shows_the_menu_and_logs_the_steps()
		{
			Screen shown = null;
			Point location = Point.Empty;
			// Runs once Main's message loop goes idle; it reads the form's state and then closes
			// the form so that Main can return.
			EventHandler idle = delegate
			{
				Form1 form = (Form1)Application.OpenForms[0];
				shown = (Screen)Get(form, "screen");
				location = form.Location;
				form.Close();
			};
			Application.Idle += idle;
			try
			{
				// Main is private and static, so it is called by reflection; the "full" argument
				// asks for full screen.
				typeof(Form1).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static)
					.Invoke(null, new object[] { new[] { "full" } });
			}
			finally
			{
				Application.Idle -= idle;
			}

			Assert.IsType<GameMenu>(shown);
			// Full screen puts the form at the origin.
			Assert.Equal(Point.Empty, location);
			// The log has to hold exactly these steps, in this order.
			Assert.Equal(new[] { "Initializing keyboard input.", "Creating device.", "Initializing game menu.",
				"Initializing game.", "Resetting data.", "Starting menu." }, File.ReadAllLines("log.txt"));

			// Main runs the message loop once a process; windowed, the form stays where it was put
			using (Play play = new Play())
				Assert.Equal(new Point(200, 200), play.Form.Location);
		}

		[Fact]
		public void Menu_keys_and_mouse_move_the_highlight_around_and_a_click_picks()
		{
			using (Play play = new Play())
			{
				GameMenu menu = play.Menu;
				// Holds the array itself, so later checks see the menu move the highlight in
				// vectors[0].
				Microsoft.DirectX.Vector3[] vectors = (Microsoft.DirectX.Vector3[])Get(menu, "vectors");

				play.Press(Keys.Up);
				// Up from New wraps around to Quit, and the highlight takes Quit's position,
				// vectors[4].
				Assert.Equal((int)GameMenu.MenuChoices.Quit, Get(menu, "selectedIndex"));
				Assert.Equal(vectors[4], vectors[0]);
				play.Press(Keys.Down);
				Assert.Equal((int)GameMenu.MenuChoices.New, Get(menu, "selectedIndex"));

				// rectangles[3] is the hit box of Quit, the fourth item.
				Rectangle quit = ((Rectangle[])Get(menu, "rectangles"))[3];
				Call(play.Form, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, quit.X + 10, quit.Y + 10, 0));
				Assert.Equal(vectors[4], vectors[0]);
				// A left click on Quit closes the form after one painted frame.
				Call(play.Form, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, quit.X + 10, quit.Y + 10, 0));
				play.Frames(1);
				Assert.True(play.Form.IsDisposed);
			}
		}

		[Fact]
		public void Enter_on_New_starts_level_one_and_on_Continue_the_last_level_played()
		{
			using (Play play = new Play())
			{
				play.Press(Keys.Return);
				Assert.Same(play.Game, play.Screen);
				Assert.Equal(1, play.Game.Level);
				Assert.True(play.Game.Running());

				// Form1 ignores input for a while after each screen switch, so Wait must come
				// before the next key.
				play.Wait();
				// PageDown (Keys.Next) wins level one, so Continue should resume at level two.
				play.Press(Keys.Next);
				play.Wait();
				play.Press(Keys.Escape);
				Assert.Same(play.Menu, play.Screen);

				play.Wait();
				play.Press(Keys.Down);
				play.Press(Keys.Return);
				Assert.Same(play.Game, play.Screen);
				Assert.Equal(2, play.Game.Level);
			}
		}

		[Fact]
		public void In_a_level_blocks_fall_and_stack_and_the_dude_lands_walks_and_jumps()
		{
			using (Play play = NewGame())
			{
				Dude dude = play.Dude;
				BlockManager blocks = play.Blocks;
				// He has landed after NewGame's 60 frames; ground is at 1200 and he is 50 tall.
				Assert.Equal(1150, dude.Position.Y);

				int falling = 0;
				for (int c = 0; c < blocks.numColumns; c++)
					foreach (Block b in Falling(blocks, c))
					{
						falling++;
						// A falling block of any width must fit inside the field's columns.
						Assert.True(b.Column + b.NumColumns <= blocks.numColumns);
					}
				Assert.NotEqual(0, falling);

				WalkAndJump(play, Keys.Right, Keys.Space);
				Assert.Equal(AnimationManager.MovementStyles.Jumping,
					((AnimationManager)Get(dude, "animationManager")).MovementStyle);

				blocks.ClearFalling();
				// With the falling blocks cleared, the two Smalls in column 20 stack up: the first
				// fills the row centred at y 1175 and the second the row above it, centred at
				// 1125; x 1025 is the middle of column 20 (20 * 50 + 25).
				Block first = Drop(blocks, Block.BlockTypes.Small, 20);
				Block second = Drop(blocks, Block.BlockTypes.Small, 20);
				Assert.Same(first, blocks.GetBlockAt(1025, 1175));
				Assert.Same(second, blocks.GetBlockAt(1025, 1125));
			}
		}

		[Fact]
		public void A_block_falling_on_the_dude_costs_a_life_and_the_third_loss_ends_the_game()
		{
			using (Play play = NewGame())
			{
				// Moves to level two, and 60 frames let the dude settle before blocks are dropped
				// on him.
				play.Press(Keys.Next);
				play.Frames(60);
				Dude dude = play.Dude;
				// Column under the dude's centre: at X 400, (400 + 25) / 50 = 8.
				int column = (dude.Position.X + 25) / 50;
				play.Blocks.ClearFalling();

				for (int lives = 3; lives > 1; lives--)
				{
					Drop(play.Blocks, Block.BlockTypes.Single, column);
					play.Frames(2);
					Assert.Equal(lives - 1, dude.Lives);
					play.Frames(50);
					// After 50 frames he stands again on top of the pile that hit him.
					Assert.Equal(play.Blocks.TopOfGround(column) - dude.Height, dude.Position.Y);
				}

				Drop(play.Blocks, Block.BlockTypes.Single, column);
				play.Frames(2);
				// The third hit ends the game and returns to the menu.
				Assert.Same(play.Menu, play.Screen);

				play.Wait();
				play.Press(Keys.Down);
				play.Press(Keys.Return);
				// Continue resumes the level where the game was lost.
				Assert.Equal(2, play.Game.Level);
			}
		}

		[Fact]
		public void Above_the_line_the_level_is_won_and_the_next_follows_until_the_credits()
		{
			using (Play play = NewGame())
			{
				for (int level = 1; level <= 8; level++)
				{
					Assert.Equal(level, play.Game.Level);
					// At y 150 the dude is above the winning line; the frame loop stops as soon as
					// the level changes.
					play.Dude.Position = new Point(400, 150);
					for (int frame = 0; frame < 5 && play.Screen is Game && play.Game.Level == level; frame++)
						play.Frames(1);
					if (level == 2)
					{
						Assert.Equal("Desert", Get(play.Game, "levelName"));
						// The level's fields change with it: at level two the name, the block
						// timer's interval and the music file all differ.
						Assert.Equal(200.0, Get(Get(play.Game, "blockTimer"), "interval"));
						Assert.EndsWith("dalreto2.mp3", (string)Get(Get(play.Game, "music"), "fileName"));
					}
				}
				// Winning level eight shows the credits.
				Assert.IsType<Credits>(play.Screen);
			}
		}

		// In level one: restart, win, back to the menu and close the game, each on its key
		static void RestartWinLeaveAndClose(Play play, Keys restart, Keys win, Keys escape)
		{
			Dude dude = play.Dude;
			play.Press(restart);
			// A restart replaces the dude with a new object and keeps the level.
			Assert.NotSame(dude, play.Dude);
			Assert.Equal(1, play.Game.Level);
			Assert.True(play.Game.Running());

			play.Wait();
			play.Press(win);
			Assert.Equal(2, play.Game.Level);

			play.Wait();
			play.Press(escape);
			Assert.Same(play.Menu, play.Screen);
			play.Wait();
			// A second escape, on the menu, closes the game.
			play.Press(escape);
			Assert.True(play.Form.IsDisposed);
		}

		[Fact]
		public void Backspace_restarts_PageDown_wins_Escape_leaves_and_closes()
		{
			using (Play play = NewGame())
				RestartWinLeaveAndClose(play, Keys.Back, Keys.Next, Keys.Escape);

			using (Play play = NewGame())
			{
				// Set straight to the last level, so one more win leads to the credits.
				play.Game.Level = 8;
				play.Press(Keys.Next);
				Assert.IsType<Credits>(play.Screen);
				play.Wait();
				play.Press(Keys.Escape);
				Assert.True(play.Form.IsDisposed);
			}
		}

		[Fact]
		public void The_stand_in_joystick_drives_the_menu_and_the_dude()
		{
			// With the flag set, the W, S, D and digit keys act as the joystick's stick and
			// buttons.
			using (Play play = new Play(true))
			{
				// S moves down from New to Continue, W moves back up, and button 0 picks New.
				play.Press(Keys.S);
				Assert.Equal((int)GameMenu.MenuChoices.Continue, Get(play.Menu, "selectedIndex"));
				play.Press(Keys.W);
				play.Press(Keys.D0);
				Assert.Equal(1, play.Game.Level);

				play.Frames(60);
				WalkAndJump(play, Keys.D, Keys.D1);
				RestartWinLeaveAndClose(play, Keys.D5, Keys.D4, Keys.D9);
			}
		}

		[Fact]
		public void The_menu_the_dude_and_the_level_play_their_sounds()
		{
			using (Play play = new Play())
			{
				// The menu's intro voice starts when the menu is built.
				Assert.True(Sound(play.Menu, "introvoice").Playing);
				play.Press(Keys.Return);
				Microsoft.DirectX.AudioVideoPlayback.Audio music =
					(Microsoft.DirectX.AudioVideoPlayback.Audio)Get(play.Game, "music");
				Assert.True(music.Playing);
				Assert.EndsWith("dalreto1.mp3", (string)Get(music, "fileName"));

				play.Frames(60);
				Dude dude = play.Dude;
				Assert.True(Sound(dude, "synland").Playing);
				// Key down and key up are sent separately so the hover sound can be checked while
				// the key is held and again after it is released.
				Call(play.Form, "OnKeyDown", new KeyEventArgs(Keys.Right));
				play.Frames(5);
				Assert.True(Sound(dude, "synhover").Playing);
				Call(play.Form, "OnKeyUp", new KeyEventArgs(Keys.Right));
				play.Frames(2);
				Assert.False(Sound(dude, "synhover").Playing);
				play.Press(Keys.Space);
				Assert.True(Sound(dude, "synjump").Playing);

				play.Wait();
				play.Press(Keys.Escape);
				// Leaving the level for the menu stops its music.
				Assert.False(music.Playing);
			}
		}
	}
}
