namespace QualeVel.Parts
{
	/// <summary>
	/// The many-headed pitchfork: the Pitch Fork ability throws in all four directions
	/// (ClassFarmerAbilityHook).
	/// </summary>
	public class WeaponmodManyheads : IPart
	{
		public static string GetText()
		{
			return "Your Pitch Fork flies in all four directions.";
		}
	}
}
