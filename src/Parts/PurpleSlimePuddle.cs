/*
 * When a combatant steps in, fires a purple bolt that wanders through walkable cells and damages
 * each combatant on its path. SlimeBolt runs in two passes: without a list it makes one, calls
 * itself to walk the path and gather targets, then rolls damage once per target. A bolt that
 * crosses another untriggered puddle sets that puddle off too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wintellect.PowerCollections;
namespace QualeVel.Parts
{
	public class PurpleSlimePuddle : IPart
	{
		public Boolean bTriggered;
		public String EasyLength = "6";
		public String HardLength = "6";
		public String SavageLength = "6";
		public String EasyDamage = "4-6";
		public String HardDamage = "6-8";
		public String SavageDamage = "6-8";
		
		public PurpleSlimePuddle() : base()
		{
		}


		public override void Register(Actor Object)
		{
			Object.RegisterPartEvent(this, "ActorEnteredCell");
		}
		
		
		public void SlimeBolt(Cell C,List<Actor> Targets = null)
		{
			if (Targets == null)
			{
				List<Actor> ActiveTargets = new List<Actor>();
				this.SlimeBolt(C,ActiveTargets);
				// EasyDamage is also used when the difficulty string matches none of the three.
				String DamageDice = this.EasyDamage;
				if (Rules.GetDifficulty() == "Easy")
				{
					DamageDice = this.EasyDamage;
				}
				if (Rules.GetDifficulty() == "Hard")
				{
					DamageDice = this.HardDamage;
				}
				if (Rules.GetDifficulty() == "Savage")
				{
					DamageDice = this.SavageDamage;
				}
				foreach (Actor Target in ActiveTargets)
				{
					Target.GetPart<Combat>().Health -= Rules.Roll(DamageDice);
				}
			}
			else
			{
				// Set before walking, because the first cell is this puddle's own, and the chain
				// check there would otherwise fire it again.
				bTriggered = true;
				int Length = 6;
				if (Rules.GetDifficulty() == "Easy")
				{
					Length = Rules.Roll(this.EasyLength);
				}
				if (Rules.GetDifficulty() == "Hard")
				{
					Length = Rules.Roll(this.HardLength);
				}
				if (Rules.GetDifficulty() == "Savage")
				{
					Length = Rules.Roll(this.SavageLength);
				}			
				SoundManager.PlaySound("crackle",false,0.2f,0.2f);
				List<Cell> Path = new List<Cell>();
				List<UnityEngine.Vector3> DrawPath = new List<UnityEngine.Vector3>();
				while (Length > 0)
				{
					// Path holds at most Length cells: with 6, it adds six cells and stops. It
					// ends sooner when no unvisited walkable neighbour is left.
					Path.Add(C);
					DrawPath.Add(C.Center + new UnityEngine.Vector3(0,0,-10));
					if (C.CombatObject != null)
					{
						if (!Targets.Contains(C.CombatObject))
						{
							Targets.Add(C.CombatObject);
						}
					}
					if (C.HasActorWithPart("PurpleSlimePuddle"))
					{
						Actor slimePuddle = C.GetActorWithPart("PurpleSlimePuddle")[0];
						if (slimePuddle != null)
						{
							if (!slimePuddle.GetPart<PurpleSlimePuddle>().bTriggered)
							{
								slimePuddle.GetPart<PurpleSlimePuddle>().bTriggered = true;
								// The chained puddle runs its own two-pass bolt with its own
								// target list, so one target can be hit by several bolts.
								slimePuddle.GetPart<PurpleSlimePuddle>().SlimeBolt(C);
								slimePuddle.Destroy();
							}
						}
					}
					String[] Dirs = Rules.GetRandomCardinalDirections();
					Boolean Found = false;
					foreach (String dir in Dirs)
					{
						Cell NextCell = C.GetCellFromDirection(dir);
						if (NextCell != null && NextCell.IsWalkable() && !Path.Contains(NextCell))
						{
							C = NextCell;
							Found = true;
							break;
						}
					}
					if (!Found)
					{
						break;
					}
					Length--;
				}
				// A one-cell path draws nothing, but targets in that cell are still damaged.
				if (Path.Count >= 2)
				{
					LightningBolt.Bolt("Purple",DrawPath,0.8f,12,12,12,24);
				}
			}
		}
		
		public override Boolean FireEvent(ActorEvent E)
		{
			if (E.ID == "ActorEnteredCell")
			{
				try
				{
					Actor A = E.GetParameter<Actor>("Actor");
					if (!A.HasTag("NoSlip"))
					{
						if (A.HasPart("Combat"))
						{
							if (!bTriggered)
							{
								this.SlimeBolt(this.ParentObject.CurrentCell);
							}
							ParentObject.Destroy();
						}
					}
				}
				catch (Exception e)
				{
					UnityEngine.Debug.LogError(e.ToString());
				}
			}
			return true;
		}
	}
}
