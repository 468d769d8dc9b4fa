using System.Collections.Generic;
using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// A jagged line of light along a path that shows for a moment.
	/// </summary>
	public static class LightningBolt
	{
		/// <summary>
		/// Each leg of Path is split into Segments pieces whose joints are thrown up to Jitter units
		/// aside; the line narrows from StartWidth to EndWidth and goes after Life seconds.
		/// </summary>
		public static GameObject Bolt(string Style, List<Vector3> Path, float Life, int StartWidth, int EndWidth, int Jitter, int Segments)
		{
			List<Vector3> Points = new List<Vector3>();
			for (int i = 0; i < Path.Count - 1; i++)
			{
				for (int s = 0; s < Segments; s++)
				{
					Vector3 P = Vector3.Lerp(Path[i], Path[i + 1], (float)s / Segments);
					if (s > 0)
					{
						P += new Vector3(Random.Range(-Jitter, Jitter), Random.Range(-Jitter, Jitter), 0f);
					}
					Points.Add(P);
				}
			}
			Points.Add(Path[Path.Count - 1]);
			GameObject Bolt = new GameObject("LightningBolt");
			LineRenderer Line = Bolt.AddComponent<LineRenderer>();
			Line.SetVertexCount(Points.Count);
			for (int i = 0; i < Points.Count; i++)
			{
				Line.SetPosition(i, Points[i]);
			}
			Line.SetWidth(StartWidth, EndWidth);
			Color C = Style == "Purple" ? new Color(0.7f, 0.3f, 1f) : Color.white;
			Line.SetColors(C, C);
			Temporary.Add(Bolt, Life, 0f);
			return Bolt;
		}
	}
}
