namespace QualeVel
{
	/// <summary>
	/// The cost for the current looker of stepping into one map cell (Map.NavigationMap).
	/// </summary>
	public class NavigationWeight
	{
		public int Weight;
	}
}
