using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// A radial menu kept on an actor's object: its items, the gap between neighbouring items on
	/// the ring, and the sprite it belongs to. PieMenuManager shows it around the object's position.
	/// </summary>
	public class PieMenu : MonoBehaviour
	{
		public PieMenuItem[] menuItems;
		public float spacing;
		public exSprite Sprite;
	}
}
