namespace QualeVel.Parts
{
	/// <summary>
	/// The lucky coin: the first found item's Cash button rerolls it instead (ViewUseItem).
	/// </summary>
	public class AccessorymodLuckyCoin : IPart
	{
		public static string GetText()
		{
			return "Lets you reroll a potion or scroll you find.";
		}
	}
}
