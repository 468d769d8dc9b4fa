using System;
using System.Collections.Generic;
using UnityEngine;

namespace QualeVel.Parts
{
	/// <summary>
	/// A planted pumpkin bomb. It bursts when a hostile actor steps on it, or when Burst is called
	/// (a charger running into it): the player's attack lands on every hostile actor in its cell
	/// and the eight around it, and the bomb is gone.
	/// </summary>
	public class PumpkinBomb : IPart
	{
		public string Animation = "blockhead/pumpkin/pumkin splosion";
		private bool bBurst = false;

		public PumpkinBomb()
		{
		}

		public override void Register(Actor Object)
		{
			Object.RegisterPartEvent(this, "Placed");
			Object.RegisterPartEvent(this, "ActorEnteredCell");
		}

		public override bool FireEvent(ActorEvent E)
		{
			if (E.ID == "Placed")
			{
				LeanTween.scalefrom(ParentObject.pPhysics.Skeleton.SkeletonRoot, new Vector3(0, 0, 1), 0.2f);
				return true;
			}
			if (E.ID == "ActorEnteredCell")
			{
				Actor A = E.GetParameter("Actor") as Actor;
				if (A != null && A.HasPart("Combat") && !A.IsPlayer() && A.IsHostile())
				{
					Burst();
				}
				return true;
			}
			return base.FireEvent(E);
		}

		public void Burst()
		{
			if (bBurst || ParentObject.CurrentCell == null)
			{
				return;
			}
			bBurst = true;
			Cell Here = ParentObject.CurrentCell;
			List<Actor> Hit = new List<Actor>();
			foreach (Cell C in Here.GetAdjacentCells(1, true))
			{
				if (C.CombatObject != null && !C.CombatObject.IsPlayer() && C.CombatObject.IsHostile() && !Hit.Contains(C.CombatObject))
				{
					Hit.Add(C.CombatObject);
				}
			}
			foreach (Actor A in Hit)
			{
				Player.pPhysics.AttackActor(null, A, 0, null, string.Empty);
			}
			Here.PlayOneoffAnimation(Animation, 0f, Vector3.zero);
			Player.PlaySound("Bang");
			ParentObject.Destroy();
		}
	}
}
