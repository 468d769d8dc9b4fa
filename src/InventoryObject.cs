namespace QualeVel
{
	/// <summary>
	/// One entry of a blueprint's inventory: an item blueprint with its number, chance and flags.
	/// </summary>
	public class InventoryObject
	{
		public string Blueprint;
		public string Number;
		public string Chance;
		public bool NoEquip;
		public bool NoSell;
		public bool NotReal;

		public InventoryObject(string _Blueprint, string _Number, string _Chance, bool _NoEquip, bool _NoSell, bool _NotReal)
		{
			this.Blueprint = _Blueprint;
			this.Number = _Number;
			this.Chance = _Chance;
			this.NoEquip = _NoEquip;
			this.NoSell = _NoSell;
			this.NotReal = _NotReal;
		}
	}
}
