using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// A plane over the dungeon whose corners are coloured point by point: five quads to a map
	/// cell, with Border extra cells around the map. FogManager makes it and passes on the map's
	/// changes.
	/// </summary>
	public class FogLayer
	{
		public int Border = 0;
		public int Size;
		public int QW;
		public int QH;
		public GameObject FogObject;
		public Vector3[] Verticies;
		public Mesh FogMesh;
		public Color[] Colors;

		public virtual void OnCreate()
		{
			this.Colors = new Color[this.Verticies.Length];
			for (int i = 0; i < this.Colors.Length; i++)
			{
				this.Colors[i] = Color.white;
			}
			this.FogMesh.colors = this.Colors;
		}

		public virtual void BeginLevel()
		{
		}

		public virtual void Destroy()
		{
			Object.Destroy(this.FogObject);
			this.FogObject = null;
		}

		public virtual void CellVisChange(int x, int y, bool bVisible)
		{
		}

		public virtual void ObjectRemoved(Actor A)
		{
		}

		public virtual void FrameUpdate()
		{
		}

		/// <summary>
		/// Sets the alpha of the corners of map cell (x, y), edges included.
		/// </summary>
		public void SetCellAlpha(int x, int y, float Alpha)
		{
			int qx = (x + this.Border / 2) * 5;
			int qy = (y + this.Border / 2) * 5;
			for (int j = qy; j <= qy + 5 && j <= this.QH; j++)
			{
				for (int i = qx; i <= qx + 5 && i <= this.QW; i++)
				{
					int v = i + j * (this.QW + 1);
					this.Colors[v] = new Color(this.Colors[v].r, this.Colors[v].g, this.Colors[v].b, Alpha);
				}
			}
		}

		public void CommitColors()
		{
			this.FogMesh.colors = this.Colors;
		}
	}
}
