using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// Cloud shadows drifting slowly across the map; the plane slides back once it has gone one
	/// cell's width of quads.
	/// </summary>
	public class CloudLayer : FogLayer
	{
		public Vector3 Drift = new Vector3(8f, 4f, 0f);
		private Vector3 Start;
		private Vector3 Moved = Vector3.zero;

		public override void OnCreate()
		{
			base.OnCreate();
			this.Start = this.FogObject.transform.position;
		}

		public override void FrameUpdate()
		{
			this.Moved += this.Drift * Time.deltaTime;
			if (this.Moved.x > 80f)
			{
				this.Moved = Vector3.zero;
			}
			this.FogObject.transform.position = this.Start + this.Moved;
		}
	}
}
