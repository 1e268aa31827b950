/*
 * Represents one block of the playfield, sized in 50-pixel cells by its BlockTypes value, and
 * loads its texture when it is constructed. Setting Column or Position copies the new place into
 * PositionVector and Bounds, which the sprite drawing reads. Row is only stored, and the caller
 * keeps it up to date. Move advances Position by Speed per step, and Clone builds a separate block
 * with the same place and speed.
 */
using System;
using System.Drawing;
using System.IO;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Dalreto
{
	public partial class Block
	{
        /// <summary>
        /// The order matters: sizes grow from Single to Large, and the block manager compares these
        /// values with &gt; to find the larger of two blocks.
        /// </summary>
        public enum BlockTypes 
        {  Single, 
            Small, 
            Medium, 
            Large }

        private Device display;
        public BlockTypes BlockType;
        public int row; 
        private int randomPicInt;
        public Texture texture;
        
        private int position;
        public Vector3 Center;
        public Vector3 PositionVector;
        public Rectangle Bounds;
        public Point Point;
        private int level;
        private Random r;

        /// <summary>
        /// The texture is read from blocks/&lt;type name&gt;.png, for example blocks/Medium.png,
        /// and scaled to Width by Height, which is 150 by 100 for Medium. Every block starts at
        /// speed 2 with Bounds at the origin.
        /// </summary>
        public Block(BlockTypes blockType, Device display, int level)
        {
            this.BlockType = blockType;
            this.display = display;
            this.level = level;
            this.texture = TextureLoader.FromFile(display,
                Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "blocks"), blockType + ".png"),
                this.Width, this.Height, 1, Usage.None, Format.A8R8G8B8, Pool.Managed, Filter.Point, Filter.Point, 0);
            this.Bounds = new Rectangle(0, 0, this.Width, this.Height);
            this.Speed = 2;
        }

        // AddBlock's 1 to 3 are the blocks of two to four columns
        public Block(int num, Device display, int level)
            : this((BlockTypes)num, display, level)
        {
        }
		

        /// <summary>
        /// Position is the pixel y of the block's top edge, counted down from the top of the field.
        /// </summary>
        public int Position
        {
            get { return position; }
            set { position = value;
                  SetupPositionVector();}
        }

        public int Row
        {
            get { return row; }
            set { row = value;


                  
                 
            }
        }

        public int column;
        public int Column
        {
            get { return column; }
            set { column = value;
                 SetupPositionVector();
            }
        }

        /// <summary>
        /// The pixel width is NumColumns times 50. A value outside the four named types gives 0.
        /// </summary>
        public int Width
        {
            get
            {
                switch (this.BlockType)
                {
                    case BlockTypes.Single:
                        return 50;
                    case BlockTypes.Small:
                        return 100;
                    case BlockTypes.Medium:
                        return 150;
                    case BlockTypes.Large:
                        return 200;
                }
                return 0;
            }
        }

        /// <summary>
        /// The height is NumRows times 50: one row for Single and Small, two for Medium and three
        /// for Large. Any other value gives 0.
        /// </summary>
        public int Height
        {
            get
            {
                switch (this.BlockType)
                {
                    case BlockTypes.Single:
                    case BlockTypes.Small:
                        return 50;
                    case BlockTypes.Medium:
                        return 100;
                    case BlockTypes.Large:
                        return 150;

                }
                return 0;
            }
        }

        public int NumColumns
        {
            get
            {
                switch (this.BlockType)
                {
                    case BlockTypes.Single :
                        return 1;
                    case BlockTypes.Small :
                        return 2;
                    case BlockTypes.Medium: 
                        return 3;
                    case BlockTypes.Large :
                        return 4;
                }
                return 0;
            }
        }

        public int NumRows
        {
            get
            {
                switch (this.BlockType)
                {
                    case BlockTypes.Single:
                    case BlockTypes.Small:
                        return 1;

                    case BlockTypes.Medium: 
                        return 2;

                    case BlockTypes.Large:
                        return 3;

                }
                return 0;

            }
        }

		

		
		/// <summary>
		/// Column 3 gives x 150. The y value is the raw Position in pixels, not snapped to a row.
		/// </summary>
		private void SetupPositionVector()
		{
            this.PositionVector.X = this.column * 50 ;
            this.PositionVector.Y = this.position;
            this.Bounds.X = this.column * 50;
            this.Bounds.Y = this.position;
		}

        public int Speed;

        /// <summary>
        /// The copy goes through the constructor, so it loads its own texture from file instead of
        /// receiving this block's texture field.
        /// </summary>
        public Block Clone()
        {
            Block b = new Block ( this.BlockType, this.display, this.level);
            b.Position = this.Position;
            b.Row = this.Row;
            b.Column = this.Column;
            b.Speed = this.Speed;
            return b;
        }

        /// <summary>
        /// Each step moves the block down by Speed pixels. With the default speed of 2 and numTimes
        /// 3, the top edge drops 6 pixels. Row is not updated here.
        /// </summary>
        public void Move(int numTimes)
        {
            this.Position += ( this.Speed * numTimes );
        }

	}
}
