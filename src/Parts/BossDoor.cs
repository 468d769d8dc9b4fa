/*
 * Places a reward chest in the owner's cell when the owner dies. With Multiboss set, nothing is
 * given while another actor of the same blueprint still stands on the map. On any difficulty other
 * than Savage, every other actor in that cell is destroyed first. The chest is GoldBossChest if
 * the current dungeon is not yet won, and BossChest otherwise.
 */
using System;
using QualeVel.Particles;

namespace QualeVel.Parts
{
	public class BossDoor : IPart
	{
		public bool Multiboss = false;
		
		public BossDoor()
		{
		}

		public override void Register (Actor Object)
		{
			Object.RegisterPartEvent(this, "BeforeDeath");
		}

		public override bool FireEvent (ActorEvent E)
		{
			if (E.ID == "BeforeDeath")
			{
				if (Multiboss)
				{
					// Scans every cell of the owner's map. The first other combat actor with the
					// same blueprint ends the handler, so only the last one of the group to die
					// gives a prize.
					foreach (Cell C in ParentObject.CurrentCell.ParentMap.AllCells)
					{
						if (C != null && C.CombatObject != null && C.CombatObject != ParentObject && C.CombatObject.Blueprint == ParentObject.Blueprint)
						{
							//Another boss is alive, no prize yet

							return true;
						}
					}
				}

				if (Rules.GetDifficulty() != "Savage")
				{
					//Destroy all other things in this cell
					Actor[] Actors = ParentObject.CurrentCell.Actors.ToArray();
					
					foreach (Actor A in Actors)
					{
						if (A != ParentObject)
						{
							A.Destroy();
						}
					}
				}

				//Give boss loot
				if (!Rules.WonDungeon(AdventureController._CurrentDungeon))
				{
					ParentObject.CurrentCell.AddActor(ActorFactory.CreateActor("GoldBossChest"));
				}
				else
				{
					ParentObject.CurrentCell.AddActor(ActorFactory.CreateActor("BossChest"));
				}
			}

			// Always true, so the death chain in Combat.Health goes on after the chest is placed.
			return true;
		}
	}
}
