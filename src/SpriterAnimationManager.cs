using System.Collections.Generic;

namespace QualeVel
{
	/// <summary>
	/// The library of animations by name. The art is blank, so every animation is known: one that
	/// was never asked for is made with the default length and kept.
	/// </summary>
	public static class SpriterAnimationManager
	{
		public const float DefaultLength = 500f;

		public static Dictionary<string, SpriterAnimation> Animations = new Dictionary<string, SpriterAnimation>();

		public static SpriterAnimation GetAnimation(string Name)
		{
			SpriterAnimation Animation;
			if (!Animations.TryGetValue(Name, out Animation))
			{
				Animation = new SpriterAnimation(Name, DefaultLength, false);
				Animations.Add(Name, Animation);
			}
			return Animation;
		}
	}
}
