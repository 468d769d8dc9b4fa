namespace QualeVel
{
	/// <summary>
	/// One named animation: how long it runs, in milliseconds, and whether it repeats.
	/// </summary>
	public class SpriterAnimation
	{
		public string ID;

		public float Length;

		public bool AnimateAsLooping;

		public SpriterAnimation(string _ID, float _Length, bool _AnimateAsLooping)
		{
			this.ID = _ID;
			this.Length = _Length;
			this.AnimateAsLooping = _AnimateAsLooping;
		}
	}
}
