namespace QualeVel
{
	/// <summary>
	/// A dice expression from the data ("3", "1-4", "2d6+1"), rolled with Rules.Roll.
	/// </summary>
	public class DiceString
	{
		public string Dice;

		public DiceString(string _Dice)
		{
			Dice = _Dice;
		}

		public int Roll()
		{
			return Rules.Roll(Dice);
		}
	}
}
