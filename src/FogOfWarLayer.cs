using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// Black over every cell the hero has not seen yet; a cell is cleared when it becomes visible.
	/// </summary>
	public class FogOfWarLayer : FogLayer
	{
		public override void OnCreate()
		{
			base.OnCreate();
			this.BeginLevel();
		}

		public override void BeginLevel()
		{
			for (int i = 0; i < this.Colors.Length; i++)
			{
				this.Colors[i] = Color.black;
			}
			this.CommitColors();
		}

		public override void CellVisChange(int x, int y, bool bVisible)
		{
			this.SetCellAlpha(x, y, bVisible ? 0f : 1f);
			this.CommitColors();
		}
	}
}
