/*
 * Drives a sprite's frame-by-frame animation and a separate looping cape animation with Direct3D
 * textures. The constructor loads every frame set from PNG folders beside the executable. A caller
 * sets MovementStyle and Direction, calls MoveAnimation and MoveCape on each update to advance
 * frames by wall-clock time, then draws GetTexture and, when DrawCape is set, GetCape. GetTextures
 * both picks the frame set and changes state (DrawCape, Index, and the walk-transition hand-off),
 * so any call to MoveAnimation or GetTexture can alter what the next call sees.
 */
using System.IO;
using System.Collections;
using Microsoft.DirectX.Direct3D;

namespace Dalreto
{
    public class AnimationManager
    {
        public enum MovementStyles
        { 
            Standing,
            WalkTransitioning,
            Walking, 
            Jumping, 
            Falling, 
            Sliding, 
            Dashing,
            WallRunning
        } 

        public enum Directions
        {
            Left, 
            Right
        }

        public Texture texture;
        /// <summary>
        /// Current frame within the active set; GetTexture indexes with it directly, so it must
        /// stay below that set's length.
        /// </summary>
        private int Index = 0;
        private int capeIndex = 0;
        /// <summary>
        /// Size in pixels that every frame is scaled to at load time; changing these later has no
        /// effect on loaded textures.
        /// </summary>
        private int Width = 50;
        private int Height = 50;
        /// <summary>
        /// Tick time of the last frame advance; 0 means the animation has not started, and
        /// MoveAnimation treats the first call after that as the start.
        /// </summary>
        private long timeStamp = 0;
        private long capeTimeStamp = 0;
        /// <summary>
        /// When set, Walking frames count down instead of up, giving a back-and-forth walk cycle.
        /// </summary>
        private bool reverse = false;
        private int capeFPS = 24;

        public bool DrawCape = false;
        private Device device;
        private Texture[] TexWalking;
        private Texture[] TexJumps;
        private Texture[] TexStanding;
        private Texture[] TexWalkTransition;
        private Texture[] TexCape;
        private Texture[] TexSlide;

        private MovementStyles movementStyle;
        public MovementStyles MovementStyle 
        {
            get { return movementStyle; }
            set
            {
                // Any change of style restarts the animation from frame 0 with a fresh timestamp
                // and forward direction.
                if (movementStyle != value)
                {
                    Index = 0;
                    timeStamp = 0;
                    reverse = false;
                }

                // Walking from a standstill first goes through WalkTransitioning; GetTextures
                // later switches it to Walking without passing back through this setter.
                if (value == MovementStyles.Walking && movementStyle == MovementStyles.Standing)
                {
                    movementStyle = MovementStyles.WalkTransitioning;
                }
                else
                {
                    movementStyle = value;
                }
            }
        }

        public Directions  Direction;

        public AnimationManager(Device device)
        {
            this.device = device;
            LoadTextures();
        }

        private void LoadTextures()
        {
            TexJumps = LoadTextures("jump");
            TexWalking = LoadTextures("walkCycle");
            TexStanding = LoadTextures("stand");
            TexWalkTransition = LoadTextures("walktransition");
            TexCape = LoadTextures("capeCycle");
            TexSlide = LoadTextures("slide");
        }



        /// <summary>
        /// Loads each PNG in the named folder under the application base directory as one frame, in
        /// the order Directory.GetFiles returns them. A missing folder makes GetFiles throw, which
        /// stops construction.
        /// </summary>
        private Texture[] LoadTextures(string directory)
        {
            ArrayList arrayList = new ArrayList();
            string[] list = Directory.GetFiles(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, directory), "*.png");
            foreach (string s in list)
            {
                // Each frame is scaled to Width by Height with one mip level, 32-bit ARGB, managed
                // pool and point filtering for both resize and mips.
                arrayList.Add
                (  TextureLoader.FromFile
                            (device,
                            s,
                            Width,
                            Height,
                            1,
                            Microsoft.DirectX.Direct3D.Usage.None,
                            Format.A8R8G8B8,
                            Pool.Managed,
                            Filter.Point,
                            Filter.Point,
                            0)
                );
            }
            Texture[] textures = new Texture[arrayList.Count];
            arrayList.CopyTo(textures);
            return textures;
        }

        public Texture StandTexture
        {
            get
            {
                return TexStanding[0];
            }
        }

         

       

        /// <summary>
        /// Returns the frame set for the current style and, as a side effect, sets DrawCape.
        /// Single-frame styles return a one-element array and force Index to 0 so GetTexture stays
        /// in range.
        /// </summary>
        private Texture[] GetTextures()
        {
            switch (this.MovementStyle)
            {
                case MovementStyles.Walking:
                    this.DrawCape = true;
                    return this.TexWalking;

                case MovementStyles.WallRunning:
                case MovementStyles.Jumping:
                    this.DrawCape = true;
                    return this.TexJumps;

                case MovementStyles.Falling:
                    this.DrawCape = true;
                    // Falling shows one fixed frame from the jump set, so the jump folder needs at
                    // least six images.
                    Texture[] jumpFallTexture = {this.TexJumps[5]};
                    this.Index = 0;
                    return jumpFallTexture;
                
                case MovementStyles.Standing:
                    this.DrawCape = false;
                    Texture[] standingTexture = { this.TexStanding[0] };
                    this.Index = 0;
                    return standingTexture;
                case MovementStyles.WalkTransitioning:
                    this.DrawCape = false;
                    Texture[] walkTransitioningTexture = { this.TexWalkTransition[0] };
                    // Writes the field directly so Index and timeStamp are not reset; the
                    // transition frame is shown for one call and the next call to GetTextures uses
                    // the walking set.
                    this.movementStyle = MovementStyles.Walking;
                    return walkTransitioningTexture;

                case MovementStyles.Sliding:
                case MovementStyles.Dashing:
                    this.DrawCape = false;
                    return this.TexSlide;

                default:
                    return this.TexWalking;
            }
        }

        /// <summary>
        /// Frames per second per style: 30 for Walking, 20 for every other style.
        /// </summary>
        private int GetFPS()
        {
            switch (this.MovementStyle)
            {
                case MovementStyles.Walking:
                    return 30;

                case MovementStyles.WallRunning:
                case MovementStyles.Jumping:
                    return 20;
              

                default:
                    return 20;
            }

            
        }

        public Texture GetTexture()
        {
            Texture[] textures = this.GetTextures();

            return textures[this.Index];
        }

        public Texture GetCape ()
        {
            return this.TexCape[this.capeIndex];
        }

        /// <summary>
        /// Advances the cape independently of the body, at capeFPS. 1000/24 rounds to 42 ms per
        /// frame, so 100 ms elapsed moves it 2 frames.
        /// </summary>
        public void MoveCape()
        {
            long tmp = System.DateTime.Now.Ticks - this.capeTimeStamp;
            if (this.capeTimeStamp == 0)
            {
                this.capeIndex = 0;
                this.capeTimeStamp = tmp;

            }
            else
            {
                double tmpMills = 1000d / this.capeFPS;

                int millsPerFrame = System.Convert.ToInt32( tmpMills );

                int mills = System.Convert.ToInt32((tmp / 10000) / millsPerFrame);
                if (mills > 0)
                {
                    this.capeIndex += mills;
                    // Overrunning the end restarts at frame 0 rather than wrapping the excess
                    // frames.
                    if (this.capeIndex >= this.TexCape.Length)
                    {
                        this.capeIndex = 0;
                    }
                    this.capeTimeStamp = System.DateTime.Now.Ticks;
                }
            }
        }

        /// <summary>
        /// Moves the animation
        /// </summary>
        public bool MoveAnimation()
        {
            return MoveAnimation(GetTextures(), GetFPS());
        }

        /// <summary>
        /// Advances the animation when required
        /// </summary>
        private bool MoveAnimation(Texture[] textures, int fps)
        {
            // Ticks are 100 ns, so dividing by 10000 gives milliseconds. On the first call
            // timeStamp is 0, so tmp is simply the current tick count and becomes the start time.
            long tmp = System.DateTime.Now.Ticks - this.timeStamp;
            if (this.timeStamp == 0)
            {
                this.Index = 0;
                this.timeStamp = tmp;
                
            }
            else
            {
                double tmpMills = 1000d / fps;

                int millsPerFrame = System.Convert.ToInt32(tmpMills); 
                
                // Whole frames elapsed, e.g. at 30 fps 33 ms per frame and 70 ms elapsed give 2;
                // under 33 ms gives 0 and nothing moves.
                int mills = System.Convert.ToInt32(tmp / 10000 / millsPerFrame);

                if (mills > 0)
                {
                    mills = (this.reverse) ? mills * -1 : mills;

                    this.Index += mills;

                    
                    // What happens at the end of the set depends on style: Walking clamps to the
                    // last frame and turns around, jump, wall-run, slide and dash hold the last
                    // frame, and the single-frame styles go back to 0.
                    if (this.Index >= textures.Length)
                    {
                        switch (this.MovementStyle)
                        {
                            case MovementStyles.Walking:
                                this.Index = textures.Length - 1;
                                this.reverse = true;
                                break;
                            
                            case MovementStyles.WallRunning:
                            case MovementStyles.Jumping:
                                this.Index = textures.Length - 1;

                                
                                break;
                            
                            case MovementStyles.Sliding:
                            case MovementStyles.Dashing:
                                this.Index = textures.Length - 1;
                                
                                break;
                            
                            case MovementStyles.Standing:
                            case MovementStyles.WalkTransitioning:
                            case MovementStyles.Falling:
                                this.Index = 0;
                                break;
                            default:
                                break;

                        }
                    }
                    else if (this.Index <= 0)
                    {
                        // Reached only while counting down; clamps to frame 1 so frame 0 is not
                        // repeated at the turn, and Walking resumes counting up.
                        this.Index = 1;
                        if (this.movementStyle == MovementStyles.Walking)
                        {
                            this.reverse = false;
                        }
                    }
                    // The timestamp moves only when a frame advances, so elapsed time keeps
                    // accumulating across calls that moved nothing; the return value tells the
                    // caller whether the frame changed.
                    this.timeStamp = System.DateTime.Now.Ticks;
                    return true;
                }
            }
            return false;
        }





    }
}
