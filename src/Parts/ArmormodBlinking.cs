using UnityEngine;

namespace QualeVel.Parts
{
	/// <summary>
	/// The blinking armour mod: the blink moves an actor at once to a random empty cell nearby. The armour's wearer
	/// blinks away each time it is hurt.
	/// </summary>
	public class ArmormodBlinking : IPart
	{
		public static string GetText()
		{
			return "When you are hurt, you blink away.";
		}

		public override void Register(Actor Object)
		{
			Object.RegisterPartEvent(this, "OnDamage");
		}

		public override bool FireEvent(ActorEvent E)
		{
			if (E.ID == "OnDamage" && !ParentObject.Dead)
			{
				BlinkObject(ParentObject, 3);
			}
			return true;
		}

		/// <summary>
		/// Moves A to a random empty cell within Range, if there is one.
		/// </summary>
		public static void BlinkObject(Actor A, int Range)
		{
			Cell Target = A.CurrentCell.GetReallyEmptyCellWithin(Range);
			if (Target == null)
			{
				return;
			}
			A.CurrentCell.PlayOneoffAnimation("blockhead/wizard_teleport", 0, new Vector3(0, -54, -100));
			Target.AddActor(A);
			A.pPhysics.HurryWalk();
			A.PlaySound("teleport");
		}
	}
}
