using UnityEngine;

namespace QualeVel.Parts
{
	/// <summary>
	/// Frozen in ice: the actor's turns pass without it acting, and it is tinted blue.
	/// </summary>
	public class Frozen : Effect
	{
		public Frozen(int _Duration)
		{
			this.Duration = _Duration;
		}

		public override bool Apply(Actor Object)
		{
			Object.pPhysics.Skeleton.ColorRemap = new Color(0.6f, 0.8f, 1f);
			return true;
		}

		public override void Remove(Actor Object)
		{
			Object.pPhysics.Skeleton.ColorRemap = Color.white;
		}

		public override void Register(Actor Object)
		{
			Object.RegisterEffectEvent(this, "BeginTurn");
		}

		public override void Unregister(Actor Object)
		{
			Object.UnregisterEffectEvent(this, "BeginTurn");
		}

		public override bool FireEvent(ActorEvent E)
		{
			if (E.ID == "BeginTurn")
			{
				this.Object.pPhysics.bActed = true;
			}
			return true;
		}
	}
}
