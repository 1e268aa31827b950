/*
 * Runs the block field, a grid of 50-pixel columns in which each column has a list of falling
 * blocks and a GroundColumn of landed ones. AddBlock drops a random block two to four columns wide
 * at the top and keeps it away from the last few blocks dropped. MoveBlocks advances every falling
 * block and passes each column's front block to MoveBlock. MoveBlock lands that block on the floor
 * or on ground blocks, crushes smaller ground blocks, or breaks the block into single-cell pieces
 * that land or fall again. Draw paints the goal line, the falling blocks and the ground blocks
 * through one sprite. Ground rows count up from 0 at the bottom, while block positions are pixel y
 * values counted from the top.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Dalreto
{
	public class BlockManager
	{
		/// <summary>
		/// Each column has one ArrayList of falling blocks. AddBlock appends to the end, and
		/// MoveBlock inserts broken pieces at the front.
		/// </summary>
		private ArrayList columns;
        private ArrayList ground;
        public int numColumns;
		private int numRows;
        private System.Random rand;
        
        private Microsoft.DirectX.Direct3D.Device display;

        public Size screenSize;
        public Size ActualScreenSize;
        private Rectangle Rectangle;
        /// <summary>
        /// This offset is added to every sprite drawn by Draw.
        /// </summary>
        public Vector2 Transform;
        public Texture topLine;

        public int Level;

        public bool Running;

        /// <summary>
        /// An 800 by 600 field gives 16 columns and 12 rows. A falling list and a GroundColumn are
        /// created for every column here, so later code indexes them without checking.
        /// </summary>
        public BlockManager(Microsoft.DirectX.Direct3D.Device display, Size screenSize, Size actualScreenSize, int level)
        {
            this.display = display;
            this.screenSize = screenSize;
            this.ActualScreenSize = actualScreenSize;
            this.Level = level;
            this.rand = new System.Random();

            this.numColumns = screenSize.Width / 50;
            this.numRows = screenSize.Height / 50;
            this.columns = new ArrayList();
            this.ground = new ArrayList();
            for (int i = 0; i < this.numColumns; i++)
            {
                this.columns.Add(new ArrayList());
                this.ground.Add(new GroundColumn());
            }

            // Three blocks of four columns keep at most 24 of the 29 places
            // that a block of four may take, so AddBlock always finds one
            this.numLastDropped = 3;

            // The goal line, across the window
            this.topLine = TextureLoader.FromFile(display,
                Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "blocks"), "topLine.png"),
                actualScreenSize.Width, 4, 1, Usage.None, Format.A8R8G8B8, Pool.Managed, Filter.Point, Filter.Point, 0);
        }
        
		
		public void AddBlocks()
        {
            AddBlock();
            
        }


        /// <summary>
        /// Holds up to numLastDropped of the most recent blocks from AddBlock, oldest first. New
        /// drops must stay clear of their spans.
        /// </summary>
        private int numLastDropped = 0;
        Queue lastDropped = new Queue();

		public void AddBlock()
        {
          

            // pickField runs from 0 to 9. Values 0 to 5 give 1 (Small, two columns) six times in
            // ten, 6 to 8 give 2 (Medium) three times in ten, and 9 gives 3 (Large) once in ten.
            // Single is never dropped here.
            int Pick = 10;
            int pickField = rand.Next(0,Pick);
            int num;
            if ( pickField < 6)
            {
                num = 1;
            }
            else if ( pickField < 9)
            {
                num = 2;
            }
            else
            {
                num = 3;
            }

            int column = -1;
            
            while ( column == -1 )
            {
                int tmpCol;
                // Next(n) returns 0 to n-1, so a block num+1 columns wide gets a left column of at
                // most numColumns-num-1 and its right edge stays inside the field. With 16
                // columns, a Medium block starts in column 0 to 13.
                switch ( num )
                {
                    case 1:
                        tmpCol = rand.Next ( this.numColumns - 1);
                        break;
                    case 2: 
                        tmpCol = rand.Next ( this.numColumns - 2 );
                        break;
                    case 3: 
                        tmpCol = rand.Next ( this.numColumns - 3 );
                        break;
                    default:
                        tmpCol = rand.Next ( this.numColumns - 1);
                        break;

                }

                bool noConflict = true;

                foreach (Block b in this.lastDropped)
                {
                    // The left column tmpCol and the right column tmpCol+num are each tested
                    // against b.Column through b.Column+NumColumns inclusive, which reaches one
                    // column past b. Example: a Small block at column 4 covers 4 and 5, so the
                    // tested range is 4 to 6. A new Small block at 6 is rejected and one at 7
                    // passes.
                    if ( ( tmpCol >= b.Column && tmpCol <= (b.Column + b.NumColumns) ) || 
                         ( tmpCol + num >= b.Column  && ( tmpCol + num ) <= ( b.Column + b.NumColumns )))
                    {
                        noConflict = false;
                        break;
                    }

                }

                if (noConflict)
                {
                    column = tmpCol;
                    // The oldest entry is removed so the queue stays at numLastDropped once the
                    // new block is enqueued below.
                    if ( this.lastDropped.Count == this.numLastDropped )
                    {
                        this.lastDropped.Dequeue();
                    }
                  
                }

                
            }

            if ( this.columns[column] == null)
            {
                this.columns[column] = new ArrayList();
            }
         

            // The block keeps Position 0, so it enters at the top edge, and it goes to the end of
            // its column's list.
            Block  newBlock = new Block ( num, this.display, this.Level);
            
            newBlock.Column = column;

            this.lastDropped.Enqueue(newBlock);

            ((ArrayList)this.columns[column]).Add( newBlock ); 
        }


        


        public void Draw()
        {
            this.Draw(255);
            
            
        }
        
        /// <summary>
        /// The alpha value applies only to falling blocks. Ground blocks are always drawn opaque.
        /// </summary>
        public void Draw(int alpha)
        {
            Vector2 s = new Vector2(1,1);
            Vector2 r = new Vector2(0,0);
            Vector2 t = new Vector2(0,0);
                    
            Rectangle rect1 = new Rectangle (0,0,this.screenSize.Width, this.screenSize.Height);
            Rectangle rect2 = new Rectangle ( (int)Transform.X, (int)Transform.Y, this.screenSize.Width, this.screenSize.Height);
            

            t.X = rect2.Left;
            t.Y = rect2.Top;

            // r is the rotation centre, but the rotation angle passed is 0, so the transform
            // reduces to a translation by Transform.
            r.X = (rect2.Right - rect2.Left) / 2;
            r.Y = (rect2.Bottom - rect2.Top) / 2 ;

            Vector3 Center = new Vector3 ( 0,0,0);
            Vector3 Position = new Vector3 ( 0,0,0);
            // With Transform.X = -100 the line is placed at x 100, and the translation brings it
            // back to 0. For any X of 0 or less, the goal line therefore starts at the window's
            // left edge, at y 200 plus Transform.Y.
            Vector3 posVect = new Vector3 ( System.Math.Abs(t.X),200,0);

            using (Sprite s1 = new Sprite(this.display))
            {
                s1.Begin(SpriteFlags.AlphaBlend);

                s1.Transform = Matrix.Transformation2D(
                    Vector2.Empty,
                    0F,
                    s,
                    r,
                    0,
                    t );

                s1.Draw(this.topLine,
                        Rectangle.Empty,
                        Vector3.Empty,
                        posVect,
                        Color.FromArgb(255,255,255,255));

                
                // This locks the same object that MoveBlocks locks, so the lists cannot change
                // while they are drawn. Each draw sits in its own try block, so a failing block is
                // traced and the rest are still drawn.
                lock (this.columns) { 
                for (int i=0; i < this.columns.Count; i++ )
                {
                    if ( columns[i] != null)
                    {
                        for ( int j=0;j<((ArrayList)this.columns[i]).Count ; j++)
                        {
                                try { 
                            Block tmpBlock = ((Block)((ArrayList)this.columns[i])[j]);
                            s1.Draw(tmpBlock.texture,
                                         Rectangle.Empty,
                                         tmpBlock.Center,
                                         tmpBlock.PositionVector,
                                         Color.FromArgb(alpha, Color.White));
                                }
                                catch ( Exception e)
                                {
                                     System.Diagnostics.Trace.WriteLine(e);
                                }
                        }
                    }
                    
                }
                }

                lock (this.ground )
                {

              
                for (int i = 0; i < this.ground.Count; i++)
                {
                    if (this.ground[i] != null)
                    {
                        foreach ( Block b in ((GroundColumn)this.ground[i]).DrawBlocks )
                        {
                            try
                            {
                                s1.Draw(b.texture,
                                    Rectangle.Empty,
                                    b.Center,
                                    b.PositionVector,
                                    Color.FromArgb(255, Color.White));
                            }
                            catch (Exception e)
                            {
                                System.Diagnostics.Trace.WriteLine(e);
                            }

                        }
                    }
                }


                }
                s1.End();
            }
        }



        /// <summary>
        /// Row is the block's top row. On a 600-pixel field, a Large block at Row 2 gets Position
        /// 450 and fills rows 2, 1 and 0 in columns column to column+3. The block is added only to
        /// the GroundColumn at column, and each covered cell records it.
        /// </summary>
        private void AddBlockToGround(int column, Block b)
        {
            lock (this.ground)
            {
                b.Position = screenSize.Height - (b.Row + 1) * 50;
                ((GroundColumn)this.ground[column]).AddBlock(b);
                for (int c = column; c < column + b.NumColumns; c++)
                {
                    for (int r = b.Row; r > b.Row - b.NumRows; r--)
                    {
                        ((GroundColumn)this.ground[c]).AddBlockPosition(r, b);
                    }
                }
            }
        }

        private void AddBlockPositionToGround(int column, int row, Block b)
        {
            lock(this.ground)
            {
                ((GroundColumn)this.ground[column]).AddBlockPosition(row, b);
            }
        }
        
        private void RemoveBlockFromGround (int column, Block b)
        {
            lock (this.ground)
            {
                ((GroundColumn)this.ground[column]).Remove(b);
            }
        }

        private void RemoveBlockPositionFromGround ( int column, int row)
        {
            lock ( this.ground )
            {
                ((GroundColumn)this.ground[column]).RemoveBlockPosition(row);
            }
        }

        /// <summary>
        /// The bottom row is Row - NumRows + 1. For example, a Medium block at Row 3 has its bottom
        /// in row 2, so rows[1] must be filled in each of its columns. A bottom of 0, or -1 which
        /// is treated as 0, rests on the floor.
        /// </summary>
        private bool HasSupport ( Block b )
        {
            int row = b.Row - b.NumRows + 1; 

            if ( row == -1)
            {
                row = 0;
            }

            if ( row == 0)
            {
                return true;
            }
            

            for ( int i=b.Column; i< b.Column + b.NumColumns; i++)
            {
                if (((GroundColumn)this.ground[i]).rows[row - 1] == null)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Integer division truncates. On a 600-pixel field, y 450 gives row 3 and y 300 gives row
        /// 6.
        /// </summary>
        private int RowAtY(int y)
        {
            return ( this.screenSize.Height - y ) / 50;
        }

        private int ColumnAtX(int x)
        {
            return x / 50;
        }

        /// <summary>
        /// The indexes are not clamped, so x and y must fall inside the field.
        /// </summary>
        public Block GetBlockAt(int x, int y)
        {
            int column = this.ColumnAtX( x );
            int row  = this.RowAtY ( y );

            return ((GroundColumn)this.ground[column]).rows[row];
        }
        
        /// <summary>
        /// This collects the falling blocks whose span covers the column under posX. It scans the
        /// columns from up to four to the left. Example: for col 5, a Medium block in list 3 spans
        /// 3 to 5, and 3-1+3 = 5 is at least 5, so it is included.
        /// </summary>
        public void GetFallingBlocks(ArrayList a, int posX)
        {
          
            int col = ColumnAtX(posX);
            a.Clear();
            int startIndex = ( (col - 4 )  >= 0) ? col - 4 : 0;
            for (int i = startIndex; i <= col; i++)
            {
                foreach ( Block b in (ArrayList)this.columns[i])
                {
                    if ( b.NumColumns - 1 + i >= col)
                    {
                        a.Add(b);
                    }
                }
            }
        }
        

        
		
		/// <summary>
		/// A result of -1 from GroundColumn is replaced by the screen height, which is the bottom
		/// edge in pixels.
		/// </summary>
		public int TopOfGround(int column)
        {
            
            GroundColumn gc = (GroundColumn)this.ground[column];
            int tmp = gc.TopOfGround();
            if (tmp == -1)
            {
                tmp = this.screenSize.Height;
            }
            return tmp;
        }

        public void ClearFalling()
        {
              
                for ( int i=0;i < this.numColumns; i++ )
                {
                    ((ArrayList)this.columns[i]).Clear();
                
            }
        }
        
        /// <summary>
        /// Every slot starts at -1. The columns are taken from x+25, x and x+50, and the rows from
        /// y+25, y-5 and y+55. Example on a 600-pixel field with p = (120, 400): left 2, center 2,
        /// right 3, top 3, middle 4, bottom 2.
        /// </summary>
        public int[] GetBlocksAroundDude( Point p) 
        {
            int[] blockPosArray = new System.Int32[5];
            for ( int i = 0; i < 5; i++ )
            {
                blockPosArray[i] = -1;
            }

            int left  = ( p.X + 25) / 50;
            int center = p.X / 50;
            int right = ( p.X + 50) / 50;

            int top = ( this.screenSize.Height - ( p.Y + 25 ) )  / 50;
            int middle = ( this.screenSize.Height - ( p.Y - 5 ) )  / 50;
            int bottom = ( this.screenSize.Height - ( p.Y + 50 + 5)) / 50;


            // Division truncates toward zero, so top only goes negative once p.Y+25 reaches 650.
            if ( top < 0 )
            {
                return blockPosArray;
            }

            ArrayList blocksAroundDude = new ArrayList();
            this.GetFallingBlocks(blocksAroundDude, this.ColumnAtX( p.X + 25  ));
            

            return blockPosArray;

        }
        
        
        /// <summary>
        /// The caller passes the block at index 0 of columns[i], or null, and holds the columns
        /// lock. C# locks are re-entrant, so the nested locks below do not block.
        /// </summary>
        public bool MoveBlock(Block b, int i)
        {
        

            

                if ( b != null )
                {
                    // This is the row the block's bottom edge enters after one more step. Example:
                    // a field height of 600, a Medium block at Position 300 and Speed 2 give (600
                    // - 402) / 50 = 3.
                    int row = (this.screenSize.Height - (b.Position + b.Height + b.Speed)) / 50;

                    // If the next step would pass the floor, the block snaps to row 0 as its
                    // bottom, for example Row 2 and Position 450 for a Large block. It then goes
                    // to the ground, and index 0 is removed from the falling list.
                    if (this.screenSize.Height - (b.Position + b.Height + b.Speed) < 0)
                    {
                        b.Column = i;
                        b.Row = b.NumRows - 1;
                        b.Position = this.screenSize.Height - (b.Row + 1) * 50;
                        this.AddBlockToGround(i, b);
                        lock (this.columns)
                        {
                            ((ArrayList)this.columns[i]).RemoveAt(0);
                        }
                    }
                    else
                    {
                        Block.BlockTypes bt = Block.BlockTypes.Single;
                        ArrayList blocks = new ArrayList();

                        // This collects each distinct ground block in that row under the block's
                        // columns. It skips columns past the field and tracks the largest type
                        // hit.
                        for (int j = i; j < i + b.NumColumns; j++)
                        {
                            if (j < this.numColumns)
                            {
                                Block blk = ((GroundColumn)this.ground[j]).rows[row];
                                if (blk != null && !blocks.Contains(blk))
                                {
                                    blocks.Add(blk);
                                    if (blk.BlockType > bt)
                                    {
                                        bt = blk.BlockType;

                                    }
                                }
                            }
                        }

                        if (blocks.Count > 0)
                        {
                            // The top row is set so that the bottom sits at row+1, just above what
                            // was hit.
                            b.Row = row + b.NumRows;
                            // A block larger than everything it hits crushes those blocks. The hit
                            // blocks leave the ground, while b stays in its falling list and keeps
                            // moving on later ticks.
                            if (b.BlockType > bt)
                            {

                                foreach (Block block in blocks)
                                {
                                    for (int c = block.Column; c < block.Column + block.NumColumns; c++)
                                    {
                                        // In columns outside b's span, the crushed cells from row
                                        // downward become Single pieces. Supported pieces rejoin
                                        // the ground, and the others go to the front of that
                                        // column's falling list.
                                        if (c < b.Column || c >= b.Column + b.NumColumns)
                                        {
                                            ArrayList tmpGround = new ArrayList();

                                            for (int r = row; r > row - block.NumRows; r--)
                                            {
                                                Block tmpBlock = new Block(Block.BlockTypes.Single, this.display, this.Level);
                                                tmpBlock.Column = c;
                                                tmpBlock.Row = r;
                                                tmpBlock.Position = this.screenSize.Height - (tmpBlock.Row + 1) * 50;
                                                this.RemoveBlockPositionFromGround(c, r);
                                                if (!HasSupport(tmpBlock))
                                                {
                                                    tmpGround.Add(tmpBlock);
                                                }
                                                else
                                                {
                                                    this.AddBlockToGround(c, tmpBlock);
                                                }

                                            }



                                            ((ArrayList)this.columns[c]).InsertRange(0, tmpGround);

                                        }
                                        else
                                        {
                                            // Cells under b's own span are simply cleared, so b
                                            // can fall through them.
                                            for (int r = row; r > row - block.NumRows; r--)
                                            {
                                                RemoveBlockPositionFromGround(c, r);
                                            }
                                        }
                                    }
                                    RemoveBlockFromGround(block.Column, block);
                                }
                            }
                            else
                            {
                                // A block that is not larger either lands whole, if every column
                                // under it is filled, or breaks into Single pieces and leaves its
                                // falling list.
                                if (HasSupport(b))
                                {
                                    this.AddBlockToGround(b.Column, b);
                                }
                                else
                                {
                                    for ( int c = b.Column; c < b.Column + b.NumColumns; c++)
                                    {

                                        ArrayList tmpGround = new ArrayList();
                                        // Pieces are made from the bottom up, so a piece that
                                        // lands marks its cell before the piece above it is tested
                                        // for support. Example: a Medium block hitting row 3
                                        // yields rows 4 then 5 in each column.
                                        for (int r = 1; r <= b.NumRows; r++)
                                        {
                                            Block tmpBlock = new Block(Block.BlockTypes.Single, this.display, this.Level);
                                            tmpBlock.Column = c;
                                            tmpBlock.Row = row + r;
                                            tmpBlock.Position = this.screenSize.Height - ( tmpBlock.Row + 1 ) * 50;
                                            if (!HasSupport(tmpBlock))
                                            {
                                                tmpGround.Add(tmpBlock);
                                            }
                                            else
                                            {
                                                this.AddBlockToGround(c, tmpBlock);
                                            }

                                        }
                                        ((ArrayList)this.columns[c]).InsertRange(0, tmpGround);
                                    }

                                }
                                ((ArrayList)this.columns[i]).Remove(b);
                            }
                        }
                        


                    }
                }

            return false;
        }

       

        /// <summary>
        /// This runs under the columns lock so that Draw never sees a half-updated list. After
        /// moving, each block's Row is recomputed from its top y, so Position 300 on a 600-pixel
        /// field gives Row 6.
        /// </summary>
        public void MoveBlocks(int numTimes)
        {
            lock (this.columns)
            { 
            for (int c = 0; c < this.columns.Count; c++)
            {
                if (this.columns[c] != null)
                {
                    for (int i = 0; i < ((ArrayList)this.columns[c]).Count; i++)
                    {
                        ((Block) ((ArrayList)this.columns[c])[i] ).Move(numTimes);
                        ((Block) ((ArrayList)this.columns[c])[i]).Row = this.RowAtY(((Block)((ArrayList)this.columns[c])[i]).Position);
                        
                    }
                }
                // Only index 0 of each column is tested against the ground. AddBlock appends, so
                // index 0 is the earliest block added there, or a broken piece inserted in front
                // of it.
                Block b = (((ArrayList)this.columns[c]).Count != 0) ? (Block)((ArrayList)this.columns[c])[0] : null;

                this.MoveBlock(b, c);
            }
            }
         
        }


	}
}
