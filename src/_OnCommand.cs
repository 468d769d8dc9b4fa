/*
 * Declares a delegate type for handlers that receive one command string.
 */
namespace QualeVel
{
	public delegate void _OnCommand(string Command);
}
