namespace QualeVel
{
	/// <summary>
	/// The kinds of layer FogManager.CreateFogObject makes.
	/// </summary>
	public enum FogLayerType
	{
		FogOfWar,
		Darkness,
		Cloud
	}
}
