/*
 * Checks the rules that the gameplay rests on, calling the game's own objects directly rather than
 * going through key presses. Blocks are let fall with Drop and then read back from the ground
 * columns, which shows crushing, landing, breaking up and the spacing of new blocks. The dude's
 * collisions, jumps, slides, dashes and wall runs are stepped one DoMove at a time. Separate tests
 * cover the animation frames, each level's settings, the sound manager and the high-resolution
 * timer; several of them sleep for real time because those objects go by the clock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using Microsoft.DirectX.AudioVideoPlayback;
using Microsoft.DirectX.Direct3D;
using Xunit;
using static Dalreto.Tests.Play;

namespace Dalreto.Tests
{
	// The rules that the jobs rest on, on the game's own objects as Form1 builds them
	public class RuleTests
	{
		[Fact]
		public void A_larger_block_crushes_smaller_ones_and_leaves_what_sticks_out_as_singles()
		{
			using (Play play = new Play())
			{
				BlockManager blocks = play.Blocks;
				// The assertions show that the Medium spans columns 0 to 3 and is two rows tall,
				// and that the Large spans columns 2 to 5 and is three rows tall, so the Large
				// lands on the right half of the Medium.
				Block medium = Drop(blocks, Block.BlockTypes.Medium, 0);
				Block large = Drop(blocks, Block.BlockTypes.Large, 2);

				// The part of the Medium that the Large does not cover, columns 0 and 1 in rows 0
				// and 1, stays behind as Single blocks.
				for (int column = 0; column < 2; column++)
					for (int row = 0; row < 2; row++)
						Assert.Equal(Block.BlockTypes.Single, Ground(blocks, column).rows[row].BlockType);
				// The crushed Medium itself is no longer drawn.
				Assert.False(Ground(blocks, 0).DrawBlocks.Contains(medium));
				Assert.Same(large, Ground(blocks, 2).rows[0]);
				Assert.Same(large, Ground(blocks, 5).rows[2]);
			}
		}

		[Fact]
		public void A_block_lands_whole_where_supported_and_breaks_into_falling_singles_where_not()
		{
			using (Play play = new Play())
			{
				BlockManager blocks = play.Blocks;
				// Empty ground tops out at 1200; a Large raises column 0 by three 50-pixel rows,
				// to 1050.
				Assert.Equal(1200, blocks.TopOfGround(0));
				Drop(blocks, Block.BlockTypes.Large, 0);
				Assert.Equal(1050, blocks.TopOfGround(0));

				Block small = Drop(blocks, Block.BlockTypes.Small, 0);
				// The Small covers columns 0 and 1; it rests on the Large at row 3 and raises the
				// top to 1000.
				Assert.Same(small, Ground(blocks, 1).rows[3]);
				Assert.Equal(1000, blocks.TopOfGround(0));

				// In column 3 the Small is held up only on its left; that half stays as a Single
				// and the unsupported half falls on in column 4 as a single block.
				Drop(blocks, Block.BlockTypes.Small, 3);
				Assert.Equal(Block.BlockTypes.Single, Ground(blocks, 3).rows[3].BlockType);
				Block hanging = (Block)Assert.Single(Falling(blocks, 4));
				// The loop moves the blocks until column 4's falling list is empty, and the
				// hanging half then comes to rest in row 0 of column 4.
				while (Falling(blocks, 4).Count > 0)
					blocks.MoveBlocks(5);
				Assert.Same(hanging, Ground(blocks, 4).rows[0]);
			}
		}

		[Fact]
		public void AddBlock_keeps_clear_of_the_last_dropped_blocks()
		{
			using (Play play = new Play())
			{
				BlockManager blocks = play.Blocks;
				Queue lastDropped = (Queue)Get(blocks, "lastDropped");
				List<Block> added = new List<Block>();

				for (int i = 0; i < 200; i++)
				{
					// The newest block is the last one in the lastDropped queue.
					blocks.AddBlock();
					added.Add((Block)lastDropped.ToArray()[lastDropped.Count - 1]);
				}

				// Each block added must be clear of the columns of each of the three blocks added
				// just before it.
				for (int i = 1; i < added.Count; i++)
					for (int j = Math.Max(0, i - 3); j < i; j++)
						Assert.True(added[i].Column > added[j].Column + added[j].NumColumns
							|| added[i].Column + added[i].NumColumns <= added[j].Column);
			}
		}

		[Fact]
		public void The_ground_a_falling_block_and_a_wall_stop_the_dude()
		{
			using (Play play = new Play())
			{
				Dude dude = play.Dude;
				BlockManager blocks = play.Blocks;
				// The dude is put on the ground at x 400, and five moves with no input must leave
				// him there.
				dude.StartAtTop();
				dude.Position = new Point(400, 1150);
				for (int i = 0; i < 5; i++)
					dude.DoMove();
				Assert.Equal(new Point(400, 1150), dude.Position);

				Block block = new Block(Block.BlockTypes.Small, (Device)Get(blocks, "display"), 1);
				block.Column = 8;
				block.Position = 640;
				// The Small falls in column 8, the column under the dude at x 400, and has its top
				// at 640.
				Falling(blocks, 8).Add(block);
				dude.Position = new Point(400, 600);
				dude.DoMove();
				// A dude at 600 would overlap the block, so he is put on top of it: 640 - 50 =
				// 590.
				Assert.Equal(590, dude.Position.Y);
				blocks.MoveBlocks(5);
				dude.DoMove();
				// After the block has moved on, his next move puts him at 600.
				Assert.Equal(600, dude.Position.Y);

				blocks.ClearFalling();
				Drop(blocks, Block.BlockTypes.Single, 10);
				dude.Position = new Point(420, 1150);
				dude.RightDown();
				for (int i = 0; i < 20; i++)
					dude.DoMove();
				// Walking right, he is stopped at 448 by the Single in column 10, which starts at
				// x 500.
				Assert.Equal(448, dude.Position.X);

				dude.LeftDown();
				for (int i = 0; i < 70; i++)
					dude.DoMove();
				// Walking left, he is stopped at 0 by the left edge of the field.
				Assert.Equal(0, dude.Position.X);
			}
		}

		[Fact]
		public void The_dude_jumps_twice_but_not_a_third_time()
		{
			using (Play play = new Play())
			{
				Dude dude = play.Dude;
				dude.StartAtTop();
				dude.Position = new Point(400, 1150);
				// One move so that he counts as landed before he jumps.
				dude.DoMove();

				for (int jump = 0; jump < 2; jump++)
				{
					dude.SpaceDown();
					// Each of the first two jumps sets jumpDistance to 150.
					Assert.Equal(150, Get(dude, "jumpDistance"));
					dude.SpaceUp();
					dude.DoMove();
					dude.DoMove();
				}
				object left = Get(dude, "jumpDistance");
				dude.SpaceDown();
				// A third press leaves jumpDistance unchanged, so there is no third jump.
				Assert.Equal(left, Get(dude, "jumpDistance"));
			}
		}

		[Fact]
		public void Shift_slides_on_the_ground_and_dashes_and_runs_up_a_wall_once_each_until_landing()
		{
			using (Play play = new Play())
			{
				Dude dude = play.Dude;
				AnimationManager animation = (AnimationManager)Get(dude, "animationManager");
				// The Large in column 10 is the wall used for the wall runs below.
				Drop(play.Blocks, Block.BlockTypes.Large, 10);
				dude.StartAtTop();
				dude.Position = new Point(100, 1150);
				dude.DoMove();
				dude.ShiftDown();
				Assert.Equal(AnimationManager.MovementStyles.Sliding, animation.MovementStyle);
				dude.DoMove();
				// The slide's first move covers 25; it ends at 25 after ten more moves.
				Assert.Equal(75, dude.Position.X);
				for (int i = 0; i < 10; i++)
					dude.DoMove();
				Assert.Equal(25, dude.Position.X);
				dude.ShiftUp();

				for (int landing = 0; landing < 2; landing++)
				{
					// Placed at y 600 he is in the air, where Shift dashes instead of sliding.
					dude.Position = new Point(800, 600);
					dude.DoMove();
					dude.ShiftDown();
					Assert.Equal(AnimationManager.MovementStyles.Dashing, animation.MovementStyle);
					dude.ShiftUp();
					dude.arrowStates[2] = true;
					// While he dashes, his Y may never grow, so the dash never drops him.
					for (int i = 0, y = dude.Position.Y; i < 50 && animation.MovementStyle == AnimationManager.MovementStyles.Dashing; i++)
					{
						dude.DoMove();
						Assert.True(dude.Position.Y <= y || animation.MovementStyle != AnimationManager.MovementStyles.Dashing);
						y = dude.Position.Y;
					}
					dude.arrowStates[2] = false;
					// The dash carries him 150 to the left, from 800 to 650.
					Assert.Equal(650, dude.Position.X);
					dude.ShiftDown();
					// A second Shift before landing gives no dash; he just falls.
					Assert.Equal(AnimationManager.MovementStyles.Falling, animation.MovementStyle);
					dude.ShiftUp();

					// Set against the Large's left face; pressing and releasing right turns him to
					// face the wall.
					dude.Position = new Point(448, 1050);
					dude.RightDown();
					dude.RightUp();
					dude.DoMove();
					dude.ShiftDown();
					Assert.Equal(AnimationManager.MovementStyles.WallRunning, animation.MovementStyle);
					dude.DoMove();
					object wallRunLeft = Get(dude, "wallRunDistance");
					Assert.True((int)wallRunLeft < 150);
					dude.ShiftUp();
					dude.ShiftDown();
					// Pressing Shift again during the run does not reset wallRunDistance.
					Assert.Equal(wallRunLeft, Get(dude, "wallRunDistance"));
					dude.ShiftUp();
					dude.SpaceDown();
					// Space during the wall run leaves him dashing.
					Assert.Equal(AnimationManager.MovementStyles.Dashing, animation.MovementStyle);
					dude.SpaceUp();

					// He falls until he lands, which allows the next round to dash and wall run
					// again.
					for (int i = 0; i < 200 && (bool)Get(dude, "inAir"); i++)
						dude.DoMove();
				}
			}
		}

		[Fact]
		public void The_animation_walks_in_through_the_transition_turns_back_and_shows_falling_and_standing()
		{
			using (Play play = new Play())
			{
				AnimationManager animation = (AnimationManager)Get(play.Dude, "animationManager");
				Texture[] walking = (Texture[])Get(animation, "TexWalking");

				animation.MovementStyle = AnimationManager.MovementStyles.Walking;
				// Asking for Walking gives the transition first; GetTexture shows its first frame
				// and then changes the style to Walking.
				Assert.Equal(AnimationManager.MovementStyles.WalkTransitioning, animation.MovementStyle);
				Assert.Same(((Texture[])Get(animation, "TexWalkTransition"))[0], animation.GetTexture());
				Assert.Equal(AnimationManager.MovementStyles.Walking, animation.MovementStyle);

				bool turned = false, back = false;
				animation.MoveAnimation();
				// 40 ms sleeps let the frames advance by time; the walk cycle has to run one way,
				// reverse and then run forward again.
				for (int i = 0; i < 8; i++)
				{
					Thread.Sleep(40);
					animation.MoveAnimation();
					Assert.Same(walking[(int)Get(animation, "Index")], animation.GetTexture());
					if ((bool)Get(animation, "reverse"))
						turned = true;
					else
						back |= turned;
				}
				Assert.True(turned && back);

				// Moves on until the cycle is running forward again.
				for (int i = 0; i < 8 && !(bool)Get(animation, "reverse"); i++)
				{
					Thread.Sleep(40);
					animation.MoveAnimation();
				}
				animation.MovementStyle = AnimationManager.MovementStyles.Jumping;
				animation.MoveAnimation();
				Thread.Sleep(120);
				animation.MoveAnimation();
				// After 120 ms the jump animation has moved past its second frame.
				Assert.True((int)Get(animation, "Index") > 1);

				animation.MovementStyle = AnimationManager.MovementStyles.Falling;
				Assert.Same(((Texture[])Get(animation, "TexJumps"))[5], animation.GetTexture());
				// Falling shows jump frame 5 with the cape; Standing shows the stand texture
				// without it.
				Assert.True(animation.DrawCape);
				animation.MovementStyle = AnimationManager.MovementStyles.Standing;
				Assert.Same(animation.StandTexture, animation.GetTexture());
				Assert.False(animation.DrawCape);
			}
		}

		[Fact]
		public void Each_level_sets_its_pace_and_name_and_odd_levels_change_the_music()
		{
			// The expected values for each level, at index level - 1: the block timer's interval,
			// the move timer's interval and the level name.
			int[] minWait = { 300, 250, 200, 150, 100, 100, 200, 200 };
			int[] delay = { 9, 8, 8, 7, 10, 8, 5, 3 };
			string[] names = { "Moon", "Moon", "Desert", "Desert", "Tundra", "Tundra", "Volcano", "Volcano" };

			using (Play play = new Play())
			{
				Game game = play.Game;
				for (int level = 1; level <= 8; level++)
				{
					object music = Get(game, "music");
					game.Level = level;
					Assert.Equal(level, play.Blocks.Level);
					Assert.Equal((double)minWait[level - 1], Get(Get(game, "blockTimer"), "interval"));
					Assert.Equal((double)delay[level - 1], Get(Get(game, "moveTimer"), "interval"));
					Assert.Equal(names[level - 1], Get(game, "levelName"));
					// Odd levels replace the music object and even levels keep the one before.
					Assert.Equal(level % 2 == 1, music != Get(game, "music"));
				}
			}
		}

		[Fact]
		public void Hover_goes_on_or_rewinds_when_finished_one_shots_restart_and_StopSFX_pauses_or_stops()
		{
			SFXManager sfx = new SFXManager();
			Audio hover = (Audio)sfx.sfx["synhover"], jump = (Audio)sfx.sfx["synjump"];

			sfx.PlaySFX("synhover");
			Thread.Sleep(100);
			sfx.PlaySFX("synhover");
			// Hover resumes where it was rather than starting over, and StopSFX only pauses it, so
			// its position is kept.
			Assert.True(hover.CurrentPosition >= 0.09);
			sfx.StopSFX("synhover");
			Assert.False(hover.Playing);
			Assert.True(hover.CurrentPosition >= 0.09);
			sfx.PlaySFX("synhover");
			// Once hover has run to its end, the next play starts it again from the beginning.
			Thread.Sleep((int)(hover.Duration * 1000));
			Assert.Equal(hover.Duration, hover.CurrentPosition);
			sfx.PlaySFX("synhover");
			Assert.True(hover.CurrentPosition < 0.05);

			sfx.PlaySFX("synjump");
			Thread.Sleep(100);
			sfx.PlaySFX("synjump");
			// A one-shot restarts from the start each time it is played.
			Assert.True(jump.CurrentPosition < 0.05);
			sfx.StopSFX("synjump");
			Assert.False(jump.Playing);

			sfx.PlaySFX("synjump");
			// With no name, StopSFX stops every sound.
			sfx.StopSFX();
			Assert.False(hover.Playing || jump.Playing);
		}

		[Fact]
		public void HiPerfTimer_elapses_after_its_interval_and_counts_the_intervals_passed()
		{
			// HiPerfTimer is not public, so it is created by reflection, with an interval of 50
			// ms.
			object timer = Activator.CreateInstance(typeof(Form1).Assembly.GetType("Dalreto.HiPerfTimer"), 50.0);
			Call(timer, "Start");
			Assert.False((bool)Call(timer, "HasElapsed"));
			Thread.Sleep(120);
			Assert.True((bool)Call(timer, "HasElapsed"));
			// After 120 ms, two whole 50 ms intervals have passed (120 / 50 = 2.4); checking again
			// straight away reports no new interval.
			Assert.Equal(2, Get(timer, "NumElapsed"));
			Assert.False((bool)Call(timer, "HasElapsed"));
		}
	}
}
