using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Font=Microsoft.DirectX.Direct3D.Font;
using Math=System.Math;
using Microsoft.DirectX.AudioVideoPlayback;
using System.IO;
using Microsoft.DirectX.DirectInput;

namespace Dalreto
{
	/// <summary>
	/// Draws game screen
	/// </summary>
	public class Game: Screen
	{
		#region Variables
		private Microsoft.DirectX.Direct3D.Device device;
		private Texture background;
		//To ensure a minimum time between each move
		private long lastMove=0,lastDropped=0;
		private DateTime lastUpdate;
		
		private TimeSpan updateInterval;
		private TimeSpan winInterval;

		private long moveInterval=60;
		private long dropDelay=350;
		private HiPerfTimer blockTimer;
		private HiPerfTimer updateTimer;
		private HiPerfTimer moveTimer;

		private DateTime wonAt;

		//Fonts
		private Font font36;
		private Font font24;
		
		private int score=0;
		private Rectangle scoreRect;
		private SFXManager sfx;
		private Audio music;
		private string musicpath;
		private Size screenSize,actualScreenSize;
		private BlockManager blockManager;
		private Dude dude;
		//Level 1 is moon level w/ music
		//Level 2 is moon level w/o music
		//3 desert,4,5 tundra,6,7 volcano, 8 end w/ music
		private int level;
		public int numLevels=8;
		private bool joystick;
		private int startAnimIndex=0;
		private bool starting=false;
		private string levelName;
		#endregion

		#region Property and Constants Based Function
		public bool Win=false;
		public int Level
		{
			get
			{
				return level;
			}
			set
			{
				level=value;
				//Set up blockmanager
				if(blockManager!=null)
				{
					blockManager.Level=value;
					//Set up movement stuff
					int minWait;
					int delay;
					// minWait feeds the block-adding timer and delay the block-moving timer.
					switch(level)
					{
						case 1:
							minWait=300;
							delay=9;
							break;
						case 2: 
							minWait=250;
							delay=8;
							break;
						case 3:
							minWait=200;
							delay=8;
							break;
						case 4:
							minWait=150;
							delay=7;
							break;
						case 5:
							minWait=100;
							delay=10;
							break;
						case 6:
							minWait=100;
							delay=8;
							break;
						case 7:
							minWait=200;
							delay=5;
							break;
						case 8:
							minWait=200;
							delay=3;
							break;
						default:
							minWait=300;
							delay=9;
							break;
					}
					blockTimer=new HiPerfTimer(minWait);
					moveTimer=new HiPerfTimer(delay);
				}
				switch(level)
				{
					case 1:
					case 2:
						levelName="Moon";
						break;
					case 3:
					case 4:
						levelName="Desert";
						break;
					case 5:
					case 6:
						levelName="Tundra";
						break;
					case 7:
					case 8:
						levelName="Volcano";
						break;
				}
				// Only odd levels load a track, so each pair shares one: levels 3 and 4 both use
				// dalreto2.mp3.
				if((level%2)==1)
					InitAudioPlayback();
			}
		}
		#endregion

		#region Init
		public Game(Microsoft.DirectX.Direct3D.Device device)
		{
			this.device=device;
			//The world, and the window onto it
			screenSize=new Size(1600,1200);
			actualScreenSize=new Size(800,600);
			musicpath=Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"music");
			sfx=new SFXManager();
			updateTimer=new HiPerfTimer(15);
			// Reset must come before Level, because the setter only configures timers when
			// blockManager exists. BlockManager is first built with level 0 and then told level 1.
			Reset();
			Level=1;
		}

		public void Initialize()
		{
			LoadTexture();
			//Set up custom text
			font36=new Font(device,new System.Drawing.Font("Century Gothic",
				36,System.Drawing.FontStyle.Bold));
			font24=new Font(device,new System.Drawing.Font("Arial",
				24,System.Drawing.FontStyle.Bold));
		}
		#endregion

		#region Draw
		//Called each frame to draw the game
		public void Paint()
		{
			Vector3 position=new Vector3(0,0,0);
			Vector3 center=new Vector3(0,0,0);
			// The background is drawn at the inverse of the camera offset, so it scrolls with the
			// blocks.
			Rectangle destRect=new Rectangle((int)(-1*blockManager.Transform.X),
				(int)(-1*blockManager.Transform.Y),blockManager.ActualScreenSize.Width,
				blockManager.ActualScreenSize.Height);
			//Draw background first
			using(Sprite s=new Sprite(device))
			{
				s.Begin(SpriteFlags.AlphaBlend);
				s.Draw(background,destRect,position,center,
							Color.FromArgb(255,255,255,255));
				s.End();
			}
			
			//Starting animation
			if(starting && Level%2==1)
			{
				//Most of the time, nothing should be printed
				//when not starting to level, this keeps the
				//text transparent for when starting a level
				//again, fade to transparent later
				font36.DrawText(null,levelName,new Rectangle(335,200,
					400,200),DrawTextFormat.NoClip,
					Color.FromArgb(255-Math.Abs(startAnimIndex-255),
					Color.White));
				startAnimIndex+=3;
				if(startAnimIndex>=510)
				{
					startAnimIndex=0;
					starting=false;
				}
			}

			// Blocks are drawn before the dude so he appears on top of them.
			blockManager.Draw();

			//Screenupdate
			if(updateTimer.HasElapsed())
			{
				lastUpdate=System.DateTime.Now;
				//Update the dude
				dude.DoMove();
				//See if dude won
				if(dude.Position.Y<200)
				{
					Win=true;
					Stop();
					wonAt=System.DateTime.Now;
				}
			}
			//Block motion
			if(moveTimer.HasElapsed())
				blockManager.MoveBlocks(moveTimer.NumElapsed);
			//Add blocks
			if(blockTimer.HasElapsed())
				blockManager.AddBlocks();

			dude.Draw();
			
			//Print out number of lives left
			using(Sprite s=new Sprite(device))
			{
				s.Begin(SpriteFlags.AlphaBlend);
				Vector3 drawVector=new Vector3(blockManager.ActualScreenSize.Width-25,
					blockManager.ActualScreenSize.Height-60,0);
				for(int i=0; i<dude.Lives; i++)
				{
					// Each icon is shifted 25 px, so the 50 px icons overlap by half.
					drawVector.X-=(dude.Width-25);
					s.Draw(dude.StandTexture,Rectangle.Empty,Vector3.Empty,drawVector,
						Color.FromArgb(100,Color.White));
				}
				s.End();
			}
		}
		#endregion

		#region User Input
		//Handles input, it's complicated.
		public void JoystickState(Microsoft.DirectX.DirectInput.JoystickState joy)
		{
			//Too lazy to redo joystick movement
			//so we'll keep track of it so that we
			//can difference it from keyboard
			joystick=true;
			//Left and Right via Joystick
			if(joy.X<1000)
				dude.LeftDown();
			else if(joy.X==65535)
				dude.RightDown();
			else
				dude.RightUp();

			//For greater code maintenance, I'm going to assume that setting the
			//arrowStates via input is only allowed in this function
			//since it previously was allowed in multiple places
			if(joy.Y<1000)
			{
				dude.arrowStates[2]=true;
				dude.arrowStates[3]=false;
			}
			else if(joy.Y==65535)
			{
				dude.arrowStates[3]=true;
				dude.arrowStates[2]=false;
			}
			else
			{
				dude.arrowStates[2]=false;
				dude.arrowStates[3]=false;
			}

			//Button 1 output (Space)
			byte[] buttons=joy.GetButtons();
			// A value of 128 marks a pressed button. Buttons 0 and 2 both act as Shift and button
			// 1 acts as Space.
			if(buttons[0]==128 || buttons[2]==128)
				dude.ShiftDown();
			else if(!dude.shiftUp)
				dude.ShiftUp();
			if(buttons[1]==128)
				dude.SpaceDown();
			else
				dude.SpaceUp();
		}
		//For single press, double or triple buttons
		public void KeyboardState(KeyboardState keys)
		{
			if(keys[Key.Escape])
				Stop();
			if(keys[Key.LeftArrow])
				dude.LeftDown();
			if(keys[Key.RightArrow])
				dude.RightDown();
			if(!joystick)
			{
				if(keys[Key.UpArrow])
					dude.arrowStates[2]=true;
				else
					dude.arrowStates[2]=false;
				if(keys[Key.DownArrow])
					dude.arrowStates[3]=true;
				else
					dude.arrowStates[3]=false;
			}
		}
		//User input handling
		public void KeyDown(object sender, KeyEventArgs e)
		{
			switch(e.KeyCode)
			{
				case Keys.Left:
					dude.LeftDown();
					break;
				case Keys.Right:
					dude.RightDown();
					break;
				case Keys.Space:
					dude.SpaceDown();
					break;
				case Keys.ShiftKey:
					dude.ShiftDown();
					break;
			}
		}
		//Key UP handling
		public void KeyUp(object sender, KeyEventArgs e)
		{
			switch(e.KeyCode)
			{
				case Keys.Left:
					dude.LeftUp();
					break;
				case Keys.Right:
					dude.RightUp();
					break;
				case Keys.Space:
					dude.SpaceUp();
					break;
				case Keys.ShiftKey:
					dude.ShiftUp();
					break;
			}
		}
		//If dudes check for clicks
		public void MouseDown(object sender, MouseEventArgs e)
		{
		}
		//Handles mouse movement, click detect for cast
		public void MouseMove(object sender, MouseEventArgs e)
		{
		}
		#endregion

		#region Control
		public void Start()
		{
			dude.Running=true;
			blockManager.Running=true;
			dude.StartAtTop();
			starting=true;
			// Level 1 is set in the constructor, so a track always exists by the time Start runs.
			if(!music.Playing)
				music.Play();
		}
		//Stops the entire engine
		public void Stop()
		{
			dude.Running=false;
			blockManager.Running=false;
			if(music!=null)
				music.Stop();
		}
		//A fresh level: new blocks and a new dude
		public void Reset()
		{
			blockManager=new BlockManager(device,screenSize,
				actualScreenSize,level);
			dude=new Dude(device,blockManager,sfx);
			Win=false;
			startAnimIndex=0;
		}
		//Is the game running?
		public bool Running()
		{
			//Kind of redundant to check both of them
			return (dude.Running && blockManager.Running);
		}

		private void InitAudioPlayback()
		{
			// The previous track is stopped before it is replaced, so two tracks never play at
			// once.
			if(music!=null)
				music.Stop();
			music=new Audio(Path.Combine(musicpath,"dalreto"+
				((level+1)/2)+".mp3"));
			music.Ending+=new EventHandler(OnMusicEnding);
		}

		private void LoadTexture()
		{
			string path=Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
				"backgrounds"),level+".png");
			// Without a background the engine is stopped instead of continuing without a texture.
			if(!File.Exists(path))
			{
				MessageBox.Show("File "+path
					+" does not exist.");
				dude.Running=false;
				blockManager.Running=false;
				return;
			}
			
			// The texture is loaded at 1600x1200, the size of the world.
			background=TextureLoader.FromFile(device,
				path,1600,1200,1,0,
				Format.A16B16G16R16,
				Pool.Managed,Filter.Point,Filter.Point,0);
		}

		private void OnMusicEnding(object sender, EventArgs e)
		{
			// Restarting on Ending makes the track loop.
			if(music!=null)
			{
				music.Stop();
				music.Play();
			}
		}
		#endregion
	}
}
