using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Math=System.Math;
using Rectangle=System.Drawing.Rectangle;

namespace Dalreto
{
	/// <summary>
	/// The Dude, our main bad ass freind
	/// </summary>
	public class Dude
	{
		#region Variables
		private BlockManager blockManager;
		private Microsoft.DirectX.Direct3D.Device device;
		private Vector3 Center;
		private Vector3 PositionVector;
		private Rectangle Bounds;
		private Rectangle Above;
		private Rectangle Below;
		private Texture texture;
		
		public bool Running=true;
		public int Width, Height;

		private int xOffset=0;   //How much each axis differs by
		private int yOffset=0;
		private System.Object offsetLocker=new System.Object();
		private bool moving=false;   //True if we are moving around
		private int Speed=7;   //How far we go at a time
		/// <summary>
		/// Slots are top, left, right, bottom, then the column of a block he is inside; -1 in any
		/// slot means nothing was found there.
		/// </summary>
		private int[] around=new int[5];  //How far away we are from stuff
		
		//Controls
		public bool[] arrowStates=new bool[4];
		public bool shiftUp;

		private long justJumped=0;
		
		//How many things he has to do stuff
		private bool inAir=false;
		private int jumpsLeft=0;
		private int wallRunsLeft=0;
		private int dashesLeft=0;
		private int maxJumps=2;
		//How far he has to go along
		private int jumpDistance=0;
		private int wallRunDistance=0;
		private int slideDistance=0;
		private int dashDistanceX=0;
		private int dashDistanceY=0;
		private int dashSpeed=25;
		//Can he do more of stuff
		private bool canSlide=true;
		private bool canJump=true;

		//Drawing and movement
		private AnimationManager animationManager;
		private Point position;
		private SFXManager sfx;
		private Vector2 Transform;
		
		//Locks
		private Object positionLocker=new object();

		//Dead Stuff
		private int deadPause=50;
		private bool dead=false;
		private int deadInColumn=0;
		private int lives=3;

		//For falling boxes
		private Block onFallingBlock;
		#endregion

		#region Constructor
		public Dude(Microsoft.DirectX.Direct3D.Device device,
			BlockManager blockManager,SFXManager sfx)
		{
			this.device=device;
			this.blockManager=blockManager;
			this.sfx=sfx;
			//The size of a frame
			Width=Height=50;
			animationManager=new AnimationManager(device);
			Bounds.Size=new Size(Width,Height);
			// The head and foot probes are half as wide and centred; with Width 50 they are 25
			// wide and start 12 px in.
			Above.Size=Below.Size=new Size(Width/2,Height);
			//Shift starts up
			shiftUp=true;
		}
		#endregion

		#region Property Functions
		//Boom.
		public int Lives
		{
			get
			{
				return lives;
			}
		}
		public Texture StandTexture
		{
			get
			{
				return animationManager.StandTexture;
			}
		}
		public Point Position
		{
			get
			{
				return position;
			}
			// Only this setter keeps Bounds, Above, Below and PositionVector in step; assigning
			// the position field alone leaves them where they were.
			set
			{
				position=value;
				
				//Set the boundaries of our collision rectangle
				Bounds.X=value.X;
				Bounds.Y=value.Y;
				
				Above.X=value.X+(Width/4);
				Above.Y=value.Y-Height;
				
				Below.X=value.X+(Width/4);
				Below.Y=value.Y+Height;
				
				PositionVector.X=value.X;
				PositionVector.Y=value.Y;
			}
		}
		#endregion

		#region Draw
		public void Draw()
		{
			Draw(255);
		}
		//Draws the dude, 255 is fully visible, and 0 is fully transparent
		public void Draw(int alpha)
		{
			lock(positionLocker)
			{
				//Don't draw him if he's dead lol
				if(dead)
				{
					DoDeadPause();
				}
				else
				{
					ApplyTransform();
					Vector2 scaling=new Vector2(1f,1f);
					Vector2 rotate=new Vector2(0,0);
					Vector2 position=new Vector2(0,0);
					Rectangle sourceRect=new Rectangle(0,0,
						Width,Height);
					Rectangle destRect=
						new Rectangle(this.position.X+(int)Transform.X,
						this.position.Y+(int)Transform.Y,
						Width,Height);
					position.X=destRect.Left;
					position.Y=destRect.Top;
					if(position.Y<0)
						position.Y=0;

					// The pivot is the middle of the frame, which is 25,25 for a 50x50 frame.
					rotate.X=(destRect.Right-destRect.Left)/2;
					rotate.Y=(destRect.Bottom-destRect.Top)/2;
					
					// Facing left mirrors the sprite with a negative X scale. The pivot is negated
					// and the origin pushed right by one width (50 px) so the flipped image lands
					// in the same rectangle.
					if(animationManager.Direction==AnimationManager.Directions.Left)
					{
						rotate.X=-rotate.X;
						scaling.X=-scaling.X;
						position.X+=(destRect.Right-destRect.Left);
					}
					// The frame is advanced before GetTexture so this draw shows the new frame.
					animationManager.MoveAnimation();
					animationManager.MoveCape();
					//Create him.
					//I'm just cheesy, and call him him :3
					using(Sprite s=new Sprite(device))
					{
						s.Begin(SpriteFlags.AlphaBlend);
						texture=animationManager.GetTexture();
						s.Transform=Matrix.Transformation2D(Vector2.Empty,0.0f,
							scaling,rotate,
							0.0f,position);
							// The cape is drawn first so the body covers it.
							if(animationManager.DrawCape)
								s.Draw(animationManager.GetCape(),
								sourceRect,Vector3.Empty,
								Vector3.Empty,Color.FromArgb(alpha,
								Color.White));
						s.Draw(texture,sourceRect,Vector3.Empty,
							Vector3.Empty,Color.FromArgb(alpha,
							Color.White));
						
						s.End();
					}
				}
			}
		}
		#endregion

		#region Move Functions
		//Start at the top!
		public void StartAtTop()
		{
			// With Game's 1600-wide world this puts him at X 400, Y 250, just below the Y 200 win
			// line.
			Position=new Point((int)(blockManager.screenSize.Width/4f),200+Height);
			moving=true;
			inAir=true;
		}
		///<summary>
		/// Movment based on input.
		///</summary>
		public void Move(int x,int y)
		{
			lock(positionLocker)
			{
				if(x!=0 || y!=0)
				{
					Position=new Point(position.X+x,position.Y+y);
					// Only the field is clamped here, so Bounds keeps the unclamped Y until the
					// next Position assignment.
					if(Position.Y<=0)
						position.Y=1;
					if(!inAir)
						sfx.PlaySFX("synhover");
				}
				else
					sfx.StopSFX("synhover");
			}
		}

		//YOffset lock.
		private int YOffset
		{
			get
			{
				int output;
				lock(offsetLocker)
				{
					output=yOffset;
				}
				return output;
			}
			set
			{
				lock(offsetLocker)
				{
					yOffset=value;
				}
			}
		}
		//XOffset lock.
		private int XOffset
		{
			get
			{
				int output;
				lock(offsetLocker)
				{
					output=xOffset;
				}
				return output;
			}
			set
			{
				lock(offsetLocker)
				{
					xOffset=value;
				}
			}
		}

		/// <summary>
		/// Jumping is refused while he is inside a block column, out of jumps, or until Space is
		/// released again (canJump).
		/// </summary>
		public void SpaceDown()
		{
			//Don't allow underneath the bottom
			if(around[4]!=-1 || jumpsLeft==0 || !canJump)
				return;
			// DoMove ignores the floor for 100000 ticks (10 ms) after this, so the ground he jumps
			// from does not cancel the jump straight away.
			justJumped=System.DateTime.Now.Ticks;
			moving=true;
			inAir=true;
			onFallingBlock=null;

			// A jump from a wall run turns him away from the wall and becomes a 150 px dash
			// instead of a plain jump.
			if(animationManager.MovementStyle==AnimationManager.MovementStyles.WallRunning)
			{
				if(animationManager.Direction==AnimationManager.Directions.Left)
					animationManager.Direction=AnimationManager.Directions.Right;
				else
					animationManager.Direction=AnimationManager.Directions.Left;
				jumpDistance=0;
				moving=true;
				dashDistanceX=dashDistanceY=150;
				animationManager.MovementStyle=AnimationManager.MovementStyles.Dashing;
			}
			else
			{
				YOffset=-5;
				jumpDistance=150;
				animationManager.MovementStyle=AnimationManager.MovementStyles.Jumping;
			}
			jumpsLeft--;

			sfx.StopSFX("synhover");
			sfx.PlaySFX("synjump");
			canJump=false;
		}

		public void SpaceUp()
		{
			canJump=true;
		}

		/// <summary>
		/// shiftUp stops a held key from firing again until ShiftUp.
		/// </summary>
		public void ShiftDown()
		{
			if(!shiftUp)
				return;

			//If we in air check wallrun/slide
			if(wallRunsLeft!=0 && ((around[1]!=-1 && animationManager.Direction==
				AnimationManager.Directions.Left) || (around[2]!=-1 && animationManager.Direction==
				AnimationManager.Directions.Right)))
			{
				shiftUp=false;
				justJumped=System.DateTime.Now.Ticks;
				moving=true;
				inAir=true;
				onFallingBlock=null;
				
				wallRunDistance=150;
				animationManager.MovementStyle=AnimationManager.MovementStyles.WallRunning;
				YOffset=-5;
				wallRunsLeft--;
				return;
			}
			else if(canSlide)
			{
				shiftUp=false;
				//Dash/falling slide
				if(inAir)
				{
					//Check for multiple hot keys
					if(animationManager.MovementStyle==
						AnimationManager.MovementStyles.Dashing)
						return;
					canSlide=false;
					jumpDistance=0;
					moving=true;
					dashDistanceX=dashDistanceY=150;
					animationManager.MovementStyle=
						AnimationManager.MovementStyles.Dashing;
					return;
				}

				//Check for multiple hot keys
				if(animationManager.MovementStyle==
					AnimationManager.MovementStyles.Sliding)
					return;

				//Slide around
				if(animationManager.MovementStyle==
					AnimationManager.MovementStyles.Jumping)
					return;

				//We in air?
				if(inAir)
					return;
				canSlide=false;
				moving=true;
				// 75 px, covered by DoMove in three steps of dashSpeed (25).
				slideDistance=75;
				animationManager.MovementStyle=
					AnimationManager.MovementStyles.Sliding;
				XOffset=7 * (animationManager.Direction==
					AnimationManager.Directions.Right?1:-1);

				return;
			}
		}

		public void ShiftUp()
		{
			shiftUp=true;
		}

		//Control output
		public void LeftDown()
		{
			StartMoving(0);
		}
		public void RightDown()
		{
			StartMoving(1);
		}
		public void LeftUp()
		{
			StopMoving();
		}
		public void RightUp()
		{
			StopMoving();
		}

		//XOffset shortcuts
		private void StartMoving(int direction)
		{
			if(animationManager.MovementStyle==
				AnimationManager.MovementStyles.Sliding)
				return;
			XOffset=Speed;
			if(direction==0)
			{
				animationManager.Direction=
					AnimationManager.Directions.Left;
				XOffset*=-1;
			}
			else
				animationManager.Direction=
					AnimationManager.Directions.Right;
			if(!inAir)
				animationManager.MovementStyle=
					AnimationManager.MovementStyles.Walking;
			moving=true;
		}
		/// <summary>
		/// Both key releases come here, so letting go of either arrow stops him even if the other
		/// is still held.
		/// </summary>
		private void StopMoving()
		{
			XOffset=0;
			if(!inAir)
			{
				//Not when we are sliding
				if(animationManager.MovementStyle==
					AnimationManager.MovementStyles.Sliding)
					return;
				animationManager.MovementStyle=
					AnimationManager.MovementStyles.Standing;
			}
		}

		//Reset jumps
		private void ResetMovement()
		{
			// Runs on every landing, restoring two jumps, one wall run, one dash and the slide.
			jumpsLeft=maxJumps;
			wallRunsLeft=1;
			dashesLeft=1;
			canSlide=true;
		}
		#endregion

		///<summary>
		/// Returns an array with where Dude's bounds to the top,
		/// left, right, bottom are, and the column he is stuck in.
		///</summary>
		private int[] GetBlocksAroundDude()
		{
			//Initialize the array
			for(int i=0; i<5; i++)
				around[i]=-1;
			//Has to be this way since there are no intersections,
			if(position.Y <=0)
				around[0]=0;

			//Check falling blocks
			ArrayList blocks=new ArrayList();
			// Falling blocks are looked up in the column under his horizontal centre (X+25).
			blockManager.GetFallingBlocks(blocks,position.X+25);

			foreach(Block b in blocks)
			{
				if(b.Bounds.IntersectsWith(Bounds))
				{
					//See where we slam into other stuff
					if(Bounds.Left < b.Bounds.Right &&
						Bounds.Right > b.Bounds.Right &&
						Math.Abs(Bounds.Bottom-b.Bounds.Top) > 10 &&
						Math.Abs(Bounds.Top-b.Bounds.Bottom) > 10)
					{
						around[1]=b.Bounds.Right;
					}
					else if(Bounds.Left < b.Bounds.Left &&
						Bounds.Right > b.Bounds.Left &&
						Math.Abs(Bounds.Bottom-b.Bounds.Top) > 10 &&
						Math.Abs(Bounds.Top-b.Bounds.Bottom) > 10)
					{
						around[2]=b.Bounds.Left;
					}
					else if(Bounds.Top < b.Bounds.Top &&
						Bounds.Bottom > b.Bounds.Top)
					{
						// collision on bottom of dude
						around[3]=b.Bounds.Top;
						YOffset=b.Speed;  //Match falling speed
						moving=true;
						onFallingBlock=b;
					}
					if(Bounds.Top < b.Bounds.Bottom &&
						Bounds.Bottom > b.Bounds.Bottom)
					{
						// Collision on top of dude
						around[0]=b.Bounds.Bottom;
					}
				}
				else if(onFallingBlock != null)
				{
					around[3]=onFallingBlock.Bounds.Top;
				}
			}

			//Check for non falling boxes around
			Block tempBlock;
			// The side probes look ahead by at least 5 px. When XOffset is negative, Math.Max
			// yields 5, so the left probe sits at X+5.
			if(position.X+XOffset < 0)
				around[1]=0;
			else if(blockManager.GetBlockAt(position.X+Math.Max(5,XOffset),
				position.Y+15) != null)
			{
				tempBlock=blockManager.GetBlockAt(position.X+Math.Max(5,XOffset),
					position.Y+15);
				// Blocks are 50 px columns: the left wall is the block's right edge and the right
				// wall is its column's left edge.
				around[1]=(tempBlock.Column*50)+
					tempBlock.Width;
			}
			else if(blockManager.GetBlockAt(position.X+Math.Max(5,XOffset),
				position.Y+35) != null)
			{
				tempBlock=blockManager.GetBlockAt(position.X+Math.Max(5,XOffset),
					position.Y+35);
				around[1]=(tempBlock.Column*50)+
					tempBlock.Width;
			}
			if((position.X+50+Math.Max(5,XOffset))/
				50>=blockManager.numColumns)
				around[2]=blockManager.screenSize.Width;
			else if(blockManager.GetBlockAt(position.X+
				50+Math.Max(5,XOffset),position.Y+15) != null)
			{
				tempBlock=blockManager.GetBlockAt(position.X+
					50+Math.Max(5,XOffset),
					position.Y+15);
				around[2]=tempBlock.Column*
					50;
			}
			else if(blockManager.GetBlockAt(position.X+
				50+Math.Max(5,XOffset),position.Y+35) != null)
			{
				tempBlock=blockManager.GetBlockAt(position.X+
					50+Math.Max(5,XOffset),
					position.Y+35);
				around[2]=tempBlock.Column*
					50;
			}
			if(position.Y+50>=blockManager.screenSize.Height)
			{
				around[3]=blockManager.screenSize.Height;
				onFallingBlock=null;
			}
			else if(blockManager.GetBlockAt(position.X+15,position.Y+
				50+Math.Max(5,YOffset)) != null)
			{
				tempBlock=blockManager.GetBlockAt(position.X+15,
					position.Y+50+Math.Max(5,YOffset));
				around[3]=tempBlock.Position;
				onFallingBlock=null;
			}
			else if(blockManager.GetBlockAt(position.X+35,
				position.Y+50+Math.Max(5,YOffset)) != null)
			{
				tempBlock=blockManager.GetBlockAt(position.X+35,
					position.Y+50+Math.Max(5,YOffset));
				around[3]=tempBlock.Position;
				onFallingBlock=null;
			}

			// A block covering his centre means he is caught inside it; DoMove treats that as
			// losing a life.
			if(blockManager.GetBlockAt(position.X+25,position.Y+25) != null)
			{
				tempBlock=blockManager.GetBlockAt(position.X+25,position.Y+25);
				around[4]=tempBlock.Column;
			}
			return around;
		}

		///<summary>
		/// Adjusts where stuff is drawn based off of where we are.
		///</summary>
		private void ApplyTransform()
		{
			int yp=position.Y;
			int third=blockManager.ActualScreenSize.Height/3;
			int xp=position.X;
			int half=blockManager.ActualScreenSize.Width/2;
			// The camera stays still until he passes two thirds down the view. With Game's 800x600
			// view and 1600x1200 world, Y 400 gives 0, Y 700 gives -300, and from 1000 on it holds
			// at -600.
			if(yp<blockManager.ActualScreenSize.Height-third)
				Transform.Y=0;
			else if(yp<blockManager.screenSize.Height-third)
				Transform.Y=-1*(yp-(blockManager.ActualScreenSize.Height-third));
			else
				Transform.Y=-600;
			// Horizontally he is kept at mid-view: X 400 gives 0, X 900 gives -500, and from 1200
			// on it holds at -800.
			if(xp<half)
				Transform.X=0;
			else if(xp<blockManager.screenSize.Width-half)
				Transform.X=-1*(xp-(blockManager.ActualScreenSize.Width-half));
			else
				Transform.X=-800;
			// The blocks share this offset so they scroll with him.
			blockManager.Transform.Y=Transform.Y;
			blockManager.Transform.X=Transform.X;
		}

		///<summary>
		/// Changes lives and places where dude starts,
		/// what he does, and makes him unable to be hurt
		/// (short term)
		///</summary>
		private void LoseLife(int column)
		{
			lives--;
			if(lives<=0)
				//:'(
				Running=false;
			// The respawn column is taken from his centre, so X 130 gives column 3.
			deadInColumn=(position.X+25)/50;
			dead=true;
		}
		///<summary>
		/// Called every frame when dude's dead,
		/// puts him in a safe spot after a period of time
		///</summary>
		private void DoDeadPause()
		{
			// This counts Draw calls, so the pause lasts 50 drawn frames.
			deadPause--;
			if(deadPause==0)
			{
				dead=false;
				deadPause=50;
				// Falling blocks are cleared before placing him on top of the ground in the column
				// where he died.
				blockManager.ClearFalling();
				int yP=blockManager.TopOfGround(deadInColumn);
				position.Y=yP-Height;
			}
		}

		///<summary>
		/// Called every frame to handle jumps/gravity.
		///</summary>
		public void DoMove()
		{
			if(Running && !dead)
			{
				// Everything below reads this snapshot; it has to run before any movement.
				around=GetBlocksAroundDude();

				if(around[4] != -1)
					LoseLife(around[4]);

				if(moving)
				{
					int XAdder=XOffset;
					int YAdder=YOffset;
					if(around[0] != -1)
					{
						// hit bottom of something
						if(!inAir)
							LoseLife(around[0]);
						// While rising, he is held at the ceiling and switched to falling at speed
						// 5.
						if(YAdder<0 || YOffset<0)
						{
							// Don't let fall get below 0
							position.Y=around[0];

							// reset jump distance incase we hit bottom.
							jumpDistance=0;
							YAdder=0;
							animationManager.MovementStyle=
								AnimationManager.MovementStyles.
								Falling;
							YOffset=5;
						}
					}
					if(around[3] != -1)
					{
						// standing on something
						if(System.DateTime.Now.Ticks-justJumped>100000)
						{
							inAir=false;
							ResetMovement();
						}
						// On a falling block he is snapped to its top each tick so he rides it
						// down.
						if(onFallingBlock != null)
							position.Y=onFallingBlock.Bounds.Top-
								Height;
						if(animationManager.MovementStyle==
							AnimationManager.MovementStyles.Falling
							|| animationManager.MovementStyle==
							AnimationManager.MovementStyles.Dashing)
						{
							//Landing sign
							animationManager.MovementStyle=
								AnimationManager.MovementStyles.
								Standing;
							sfx.PlaySFX("synland");
							Position=new Point(position.X,
								around[3]-Height);
							XAdder=0;
						}
						if(YAdder > 0)
						{
							//Don't get pushed below the floor
							YAdder=0;
						}

					}
					else if(around[3] == -1)
					{
						// Set things to be in the air
						inAir=true;
						if(jumpDistance > 0)
						{
							justJumped=0;
							// We want to make stuff continue along the
							//  arc, so if the distance you have to go is
							//  greater than the YOffset, then we need to
							//  add the YOffset; for example if we have to
							//  go an inch and we are moving with a speed
							//  of 5, then that 5 will run us past the 1
							//  which will make jumps break sometimes
							if(jumpDistance > YOffset * -1)
							{
								YAdder+=YOffset;
								jumpDistance+=YAdder;
							}
							else
							{
								YAdder+=jumpDistance;
								jumpDistance=0;
								YAdder=YOffset=0;
							}
						}
						else if(wallRunDistance>0)
						{
							justJumped=0;
							// A wall run ends at once when there is no wall on either side.
							if(around[1] == -1 &&
								around[2] == -1)
							{
								wallRunDistance=0;
							}
							else if(wallRunDistance > yOffset)
							{
								YAdder+=yOffset;
								wallRunDistance+=YAdder;
							}
							else
							{
								YAdder+=wallRunDistance;
								wallRunDistance=0;
								YAdder=0;
							}
						}
						else if(dashDistanceX>0|| dashDistanceY>0)
						{
							if(around[1] != -1 &&
								animationManager.Direction==
								AnimationManager.Directions.Left)
							{
								dashDistanceX=0;
							}
							else if(around[2] != -1 &&
								animationManager.Direction==
								AnimationManager.Directions.Right)
							{
								dashDistanceX=0;
							}
							else if(dashDistanceX > dashSpeed)
							{
								if(animationManager.
									Direction==
									AnimationManager.Directions.Left)
									XAdder=-1*dashSpeed;
								else
									XAdder=dashSpeed;
								dashDistanceX-=dashSpeed;
							}
							else
							{
								XAdder+=dashDistanceX*(animationManager.Direction==
									AnimationManager.Directions.Right?1:-1);
								dashDistanceX=0;
							}
							// arrowStates[2] is up and [3] is down. Up climbs at dashSpeed, down
							// drops faster each tick, and neither keeps the dash level.
							if(around[0] != -1 &&
								arrowStates[2])
							{
								dashDistanceY=0;
							}
							else if(around[3] != -1 &&
								arrowStates[3])
							{
								dashDistanceY=0;
							}
							else if(dashDistanceY > dashSpeed)
							{
								if(arrowStates[2])
								{
									YAdder=-1*dashSpeed;
								}
								else if(arrowStates[3])
								{
									YAdder=dashSpeed+YOffset;
									YOffset+=1;
								}
								else
								{
									YAdder=0;
								}
								dashDistanceY-=dashSpeed;
							}
							else
							{
								YAdder+=dashDistanceY*(arrowStates[2]?-1:1);
								dashDistanceY=0;
							}
						}
						else
						{
							animationManager.MovementStyle=
								AnimationManager.MovementStyles.Falling;
							// Gravity: the fall speed grows by 1 every tick with nothing else to
							// do.
							YOffset+=1; //GRRAVVVVVITAAAAATION!
						}					
					}

					//Sliding
					if(slideDistance>0)
					{
						if(slideDistance>Speed)
						{
							if(animationManager.Direction==
								AnimationManager.Directions.Left)
								XAdder=-1*dashSpeed;
							else
								XAdder=dashSpeed;
							slideDistance-=dashSpeed;
						}
						else
						{
							XAdder+=slideDistance;
							slideDistance=0;
							XAdder=0;
						}
					}
					else if(slideDistance<=0 && animationManager.MovementStyle==
						AnimationManager.MovementStyles.Sliding)
					{
						animationManager.MovementStyle=
							AnimationManager.MovementStyles.Standing;
						XAdder=XOffset=0;
					}

					// prevent the dude from moving forward while collided with a block
					if((around[1] != -1 && XAdder < 0) ||
						(around[2] != -1 && XAdder > 0))
					{
						XAdder=0;
						slideDistance=dashDistanceX=dashDistanceY=0;
					}

					// Apply offsets
					Move(XAdder,YAdder);
				}
			}
		}
	}
}
