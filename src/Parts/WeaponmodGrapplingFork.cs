namespace QualeVel.Parts
{
	/// <summary>
	/// The grappling fork: the Pitch Fork ability pulls the hero along its line
	/// (ClassFarmerAbilityHook).
	/// </summary>
	public class WeaponmodGrapplingFork : IPart
	{
		public static string GetText()
		{
			return "Your Pitch Fork pulls you to where it lands.";
		}
	}
}
