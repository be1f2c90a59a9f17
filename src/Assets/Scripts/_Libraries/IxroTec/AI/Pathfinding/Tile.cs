using System;

namespace IxroTec.AI_Toolkit.Pathfinding
{
	/// <summary>
	/// A cell of a tile grid, as a node of a graph.
	/// </summary>
	public class Tile : IEquatable<Tile>
	{
		public readonly int X;
		public readonly int Y;

		public Tile(int zX, int zY)
		{
			X = zX;
			Y = zY;
		}

		public bool Equals(Tile zOther)
		{
			return zOther != null && zOther.X == X && zOther.Y == Y;
		}

		public override bool Equals(object zOther)
		{
			return Equals(zOther as Tile);
		}

		public override int GetHashCode()
		{
			return X * 397 ^ Y;
		}
	}
}
