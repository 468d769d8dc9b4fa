namespace QualeVel
{
	/// <summary>
	/// Whether a skeleton is drawn mirrored left to right.
	/// </summary>
	public enum SkeletonAnimationFlipSetting
	{
		Unflipped,
		Flipped
	}
}
