using System.Collections.Generic;
using UnityEngine;

namespace IxroTec.AI_Toolkit.Pathfinding
{
	/// <summary>
	/// A fixed grid of tiles laid out on the ground; each open tile connects to its open neighbours
	/// above, below, left and right.
	/// </summary>
	public class FixedTileGraph : IGraph<Tile>
	{
		private class cConnection : IGraphConnection<Tile>
		{
			private readonly Tile c_from;
			private readonly Tile c_to;
			private readonly float c_cost;

			public cConnection(Tile zFrom, Tile zTo, float zCost)
			{
				c_from = zFrom;
				c_to = zTo;
				c_cost = zCost;
			}

			public Tile GetFromNode() { return c_from; }
			public Tile GetToNode() { return c_to; }
			public float GetCost() { return c_cost; }
		}

		private readonly bool[,] c_open;
		private readonly float c_tileSize;
		private readonly Vector3 c_origin;

		public FixedTileGraph(bool[,] zOpen, float zTileSize, Vector3 zOrigin)
		{
			c_open = zOpen;
			c_tileSize = zTileSize;
			c_origin = zOrigin;
		}

		public IGraphConnection<Tile>[] GetConnections(Tile zNode)
		{
			var connections = new List<IGraphConnection<Tile>>();
			int[,] steps = { { 0, 1 }, { 1, 0 }, { 0, -1 }, { -1, 0 } };
			for (int i = 0; i < 4; i++)
			{
				int x = zNode.X + steps[i, 0];
				int y = zNode.Y + steps[i, 1];
				if (x >= 0 && y >= 0 && x < c_open.GetLength(0) && y < c_open.GetLength(1) && c_open[x, y])
					connections.Add(new cConnection(zNode, new Tile(x, y), c_tileSize));
			}
			return connections.ToArray();
		}

		/// <summary>
		/// The world position of the centre of a tile.
		/// </summary>
		public Vector3 Localise(Tile zTile)
		{
			return c_origin + new Vector3(zTile.X * c_tileSize, 0f, zTile.Y * c_tileSize);
		}
	}
}
