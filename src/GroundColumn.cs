/*
 * Tracks one column of ground as 24 row slots plus a list of blocks to draw; a block spanning
 * several rows fills each of its slots.
 */
namespace Dalreto
{
	using System.Collections;
	using Microsoft.DirectX;
	using Microsoft.DirectX.Direct3D;

	public class GroundColumn
	{
		public Block[] rows = new Block[24];
		public ArrayList DrawBlocks = new ArrayList();

		public GroundColumn()
		{

		}

		public void AddBlock(Block b)
		{
			DrawBlocks.Add(b);
			// Fills from b.Row downward: Row 5 with NumRows 2 sets slots 5 and 4.
			for (int i = b.Row; i > b.Row - b.NumRows; i--)
				rows[i] = b;
		}
		public void AddBlockPosition(int row, Block b)
		{
			rows[row] = b;
		}

		public void Remove(Block b)
		{
			// Only takes the block out of the draw list; its row slots stay set.
			DrawBlocks.Remove(b);
		}

		public void RemoveBlockPosition(int row)
		{
			if (row < rows.Length)
				if (row < 0)
					return;
				else
					rows[row] = null;
		}

		/// <summary>
		/// Returns -1 for an empty column, else the Position of the block below the first empty
		/// slot: slots 0 and 1 filled with 2 empty gives rows[1].Position.
		/// </summary>
		public int TopOfGround()
		{
			// No block
			if (rows[0] == null)
				return -1;

			// Find top point
			for (int i = 0; i < rows.Length; i++)
				if (rows[i] == null)
					return rows[i - 1].Position;

			return 0; // Should not get here
		}


	}
}
