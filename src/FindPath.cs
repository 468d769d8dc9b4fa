using System.Collections.Generic;

namespace QualeVel
{
	/// <summary>
	/// The cheapest walk between two cells over the map's navigation weights for a looker, as
	/// direction codes ("N", "S", "E", "W"), first step first.
	/// </summary>
	public class FindPath
	{
		/// <summary>
		/// The looker of a magic arrow's path: only walls and "Solid" actors stop it, and it is
		/// drawn through combatants (Cell.CalculateNavigationWeight).
		/// </summary>
		public static Actor MagicArrow = new Actor();

		/// <summary>
		/// Cells of this weight or more are not entered, except the end cell.
		/// </summary>
		public const int Blocked = 100;

		public List<string> Directions = new List<string>();

		private static readonly string[] Steps = new string[] { "N", "S", "E", "W" };

		private static readonly int[] StepX = new int[] { 0, 0, 1, -1 };

		private static readonly int[] StepY = new int[] { 1, -1, 0, 0 };

		/// <summary>
		/// Fills Directions; it stays empty when the end cannot be reached. AddNoise goes to
		/// Map.CalculateNavigationMap. The tutorials' calls pass four more settings, which this
		/// search does not need.
		/// </summary>
		public void PerformPathfind2(Map Z, int StartX, int StartY, int EndX, int EndY, Actor Looker, bool AddNoise, bool b2 = false, bool b3 = false, object o4 = null, bool b5 = false)
		{
			this.Directions.Clear();
			if (StartX == EndX && StartY == EndY)
			{
				return;
			}
			Z.CalculateNavigationMap(Looker, AddNoise);
			int W = Z.Width;
			int[] Cost = new int[W * Z.Height];
			int[] From = new int[W * Z.Height];
			for (int i = 0; i < Cost.Length; i++)
			{
				Cost[i] = int.MaxValue;
				From[i] = -1;
			}
			int Start = StartX + StartY * W;
			int End = EndX + EndY * W;
			Cost[Start] = 0;
			PriorityQueue<int, int> Open = new PriorityQueue<int, int>();
			Open.Enqueue(Start, 0);
			int Current;
			int CurrentCost;
			while (Open.TryDequeue(out Current, out CurrentCost))
			{
				if (Current == End)
				{
					break;
				}
				if (CurrentCost > Cost[Current])
				{
					continue;
				}
				int x = Current % W;
				int y = Current / W;
				for (int d = 0; d < 4; d++)
				{
					int nx = x + StepX[d];
					int ny = y + StepY[d];
					if (nx < 0 || ny < 0 || nx >= W || ny >= Z.Height)
					{
						continue;
					}
					int Next = nx + ny * W;
					int Weight = Z.NavigationMap[nx, ny].Weight;
					if (Weight >= Blocked && Next != End)
					{
						continue;
					}
					// Every step costs at least 1: the lowest weight a cell gives is -150.
					int NextCost = CurrentCost + 151 + Weight;
					if (NextCost < Cost[Next])
					{
						Cost[Next] = NextCost;
						From[Next] = d;
						Open.Enqueue(Next, NextCost);
					}
				}
			}
			if (From[End] == -1)
			{
				return;
			}
			for (int c = End; c != Start; )
			{
				int d = From[c];
				this.Directions.Insert(0, Steps[d]);
				c = (c % W - StepX[d]) + (c / W - StepY[d]) * W;
			}
		}
	}
}
