namespace QualeVel
{
	/// <summary>
	/// How a ViewPanel scrolls: not at all, or up and down.
	/// </summary>
	public enum ViewPanelScrolling { None, Vertical }
}
