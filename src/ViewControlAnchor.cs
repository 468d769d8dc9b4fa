/*
 * Nine corner, edge and centre points a control can be anchored at.
 */
namespace QualeVel
{
	public enum ViewControlAnchor { MidCenter, TopLeft, TopRight, BotLeft, BotRight, MidLeft, MidRight, TopCenter, BotCenter }
}
