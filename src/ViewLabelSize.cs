/*
 * Font sizes for ViewLabel, which treats any other value as Medium.
 */
namespace QualeVel
{
	public enum ViewLabelSize { Tiny, Small, Medium }
}
