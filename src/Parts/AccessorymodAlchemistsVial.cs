namespace QualeVel.Parts
{
	/// <summary>
	/// The alchemist's vial: a potion or scroll in the item slot can be used twice
	/// (AdventureController.UsesLeft).
	/// </summary>
	public class AccessorymodAlchemistsVial : IPart
	{
		public static string GetText()
		{
			return "Each potion or scroll you carry lasts for two uses.";
		}
	}
}
