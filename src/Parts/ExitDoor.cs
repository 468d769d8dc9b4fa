/*
 * Once the door has been in a cell for ShimmerDelay seconds of frame time, it adds a DoorShimmer
 * actor there. bShimmer stops it from adding more. FireEvent returns true for every event.
 */
using System;
using UnityEngine;
using QualeVel.Particles;

namespace QualeVel.Parts
{
	public class ExitDoor : IPart
	{
		bool bShimmer = false;
		
		public float ShimmerDelay = 1.4f;
		public string DelayIncrement = "5";
		
		public ExitDoor()
		{

		}

		public override void Register (Actor Object)
		{
			Object.RegisterPartEvent(this, "EnteredCell");
			Object.RegisterPartEvent(this, "BeginTurn");
		}

		public override void Update ()
		{
			if (!bShimmer && ParentObject.CurrentCell != null)
			{
				ShimmerDelay -= Time.deltaTime;

				if (ShimmerDelay <= 0)
				{
					ParentObject.CurrentCell.AddActor("DoorShimmer");

					bShimmer = true;
				}
			}
		}
		
		public override bool FireEvent (ActorEvent E)
		{
			if (E.ID == "PlayerBumpingCell")
			{
			}
			
			return true;
		}
	}
}
