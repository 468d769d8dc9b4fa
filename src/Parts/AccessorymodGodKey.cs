namespace QualeVel.Parts
{
	/// <summary>
	/// The god key: a shrine can be prayed at once more (Shrine).
	/// </summary>
	public class AccessorymodGodKey : IPart
	{
		public static string GetText()
		{
			return "Shrines grant you an extra prayer.";
		}
	}
}
