using QualeVel.Parts;
using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// Darkness that is lifted around the hero and the lit actors (FogManager.LitActors), fading
	/// out over LightRadius units. It is worked out again when one of them has moved.
	/// </summary>
	public class DarknessLayer : FogLayer
	{
		public float LightRadius = 300f;
		public float Darkness = 0.85f;
		private Vector3[] LastLights = new Vector3[0];

		public override void BeginLevel()
		{
			this.LastLights = new Vector3[0];
		}

		public override void ObjectRemoved(Actor A)
		{
			this.LastLights = new Vector3[0];
		}

		public override void FrameUpdate()
		{
			int n = FogManager.LitActors.Count;
			Actor Player = GameController.CurrentController.Player;
			Vector3[] Lights = new Vector3[n + 1];
			for (int i = 0; i < n; i++)
			{
				Lights[i] = FogManager.LitActors[i].pPhysics.Position;
			}
			Lights[n] = Player.pPhysics.Position;
			if (Lights.Length == this.LastLights.Length && System.Linq.Enumerable.SequenceEqual(Lights, this.LastLights))
			{
				return;
			}
			this.LastLights = Lights;
			for (int v = 0; v < this.Verticies.Length; v++)
			{
				float Nearest = float.MaxValue;
				foreach (Vector3 L in Lights)
				{
					float d = Vector2.Distance(new Vector2(this.Verticies[v].x, this.Verticies[v].y), new Vector2(L.x, L.y));
					if (d < Nearest)
					{
						Nearest = d;
					}
				}
				this.Colors[v] = new Color(0f, 0f, 0f, Darkness * Mathf.Clamp01(Nearest / LightRadius));
			}
			this.CommitColors();
		}
	}
}
