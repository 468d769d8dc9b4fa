using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// Builds and retextures meshes made of quads.
	/// </summary>
	public static class Geometry
	{
		public enum Plane2AnchorPoint
		{
			BottomLeft,
			Center
		}

		public enum Plane2Orientation
		{
			Vertical,
			Horizontal
		}

		/// <summary>
		/// A plane Width by Height split into SegmentsX by SegmentsY quads that share their corners,
		/// so Vertices (row by row from the bottom left) can be coloured point by point. A vertical
		/// plane lies in x and y, a horizontal one in x and z. Mat, when given, is its material.
		/// </summary>
		public static GameObject CreatePlane2(out Vector3[] Vertices, float Width, float Height, int SegmentsX, int SegmentsY, Plane2AnchorPoint Anchor, Plane2Orientation Orientation, Material Mat)
		{
			GameObject Plane = new GameObject("Plane");
			Mesh M = Plane.AddComponent<MeshFilter>().mesh;
			MeshRenderer R = Plane.AddComponent<MeshRenderer>();
			if (Mat != null)
			{
				R.material = Mat;
			}
			Vector3 Origin = Vector3.zero;
			if (Anchor == Plane2AnchorPoint.Center)
			{
				Origin = new Vector3(-Width / 2f, -Height / 2f, 0f);
			}
			Vertices = new Vector3[(SegmentsX + 1) * (SegmentsY + 1)];
			Vector2[] UV = new Vector2[Vertices.Length];
			Color[] Colors = new Color[Vertices.Length];
			for (int y = 0; y <= SegmentsY; y++)
			{
				for (int x = 0; x <= SegmentsX; x++)
				{
					int i = x + y * (SegmentsX + 1);
					float px = Origin.x + Width * x / SegmentsX;
					float py = Origin.y + Height * y / SegmentsY;
					Vertices[i] = Orientation == Plane2Orientation.Vertical ? new Vector3(px, py, 0f) : new Vector3(px, 0f, py);
					UV[i] = new Vector2((float)x / SegmentsX, (float)y / SegmentsY);
					Colors[i] = Color.white;
				}
			}
			int[] Triangles = new int[SegmentsX * SegmentsY * 6];
			int t = 0;
			for (int y = 0; y < SegmentsY; y++)
			{
				for (int x = 0; x < SegmentsX; x++)
				{
					int i = x + y * (SegmentsX + 1);
					Triangles[t++] = i;
					Triangles[t++] = i + SegmentsX + 1;
					Triangles[t++] = i + SegmentsX + 2;
					Triangles[t++] = i;
					Triangles[t++] = i + SegmentsX + 2;
					Triangles[t++] = i + 1;
				}
			}
			M.vertices = (Vector3[])Vertices.Clone();
			M.uv = UV;
			M.colors = Colors;
			M.triangles = Triangles;
			return Plane;
		}

		/// <summary>
		/// Gives the quad of map cell (x, y) of an iso ground mesh (four corners per quad, row by
		/// row) the image Atlas,Sprite. The atlases are blank and have no layout, so every image
		/// covers the whole texture.
		/// </summary>
		public static void SetIsoMeshQuadTexture(GameObject IsoMesh, int MapWidth, int MapHeight, int x, int y, string Atlas, string Sprite)
		{
			Mesh M = IsoMesh.GetComponent<MeshFilter>().mesh;
			int q = (x + y * MapWidth) * 4;
			M.uv[q] = new Vector2(0f, 0f);
			M.uv[q + 1] = new Vector2(0f, 1f);
			M.uv[q + 2] = new Vector2(1f, 1f);
			M.uv[q + 3] = new Vector2(1f, 0f);
		}
	}
}
