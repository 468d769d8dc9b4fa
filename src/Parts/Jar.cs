/*
 * A breakable jar. When the player steps into its cell, it spawns loot there: gold from a roll of
 * GoldAward, drawn from the Jar loot table or from a named table. With the Vase effect it also
 * throws shattered shards and plays a sound. It then tells the player a jar was destroyed and
 * removes itself.
 */
using System;
using UnityEngine;
using QualeVel;
using QualeVel.Particles;
using Wintellect.PowerCollections;

namespace QualeVel.Parts
{
	public class Jar : IPart
	{
		public string Effect = "Vase";
		public string GoldAward = "0";
		public string TableAward = String.Empty;
		public int N = 1;
		public Jar()
		{
		}
		public override void Register (Actor Object)
		{
			Object.RegisterPartEvent(this, "PlayerEnteringCell");
		}
		public override bool FireEvent (ActorEvent E)
		{
			if (E.ID == "PlayerEnteringCell")
			{
				string LootTable = "Jar";
				// Any non-empty TableAward replaces the default table and also resets the lucky
				// coin state. For example, TableAward "Rare" gives the table name "Table:Rare".
				if (TableAward != String.Empty)
				{ 
					ViewUseItem.LuckyCoinState = 0;
					LootTable = "Table:" + TableAward;
				}
				AdventureController.Controller.SpawnLoot(ParentObject.CurrentCell, Rules.Roll(GoldAward), LootTable);

				
				if (Effect == "Vase")
				{
					// Six shards, two of each of three sprites, chosen by N (N = 2 gives
					// vase_2_particle_1 to _3). Each gets a random angle of 45–135 and speed of
					// 200–500, under downward gravity of 800. They start from the player's cell
					// centre, 300 units toward the camera, not from the jar's own cell.
					ParticleManager.AddProjectile("BaseAtlas1,vase_"+N+"_particle_1", Player.CurrentCell.Center + new Vector3(0, 0, -300), Rules.Random(45, 135), Rules.Random(200, 500), new Vector3(0, -800, 0), 1, Rules.Random(1, 720), 1);	
					ParticleManager.AddProjectile("BaseAtlas1,vase_"+N+"_particle_1", Player.CurrentCell.Center + new Vector3(0, 0, -300), Rules.Random(45, 135), Rules.Random(200, 500), new Vector3(0, -800, 0), 1, Rules.Random(1, 720), 1);	
					ParticleManager.AddProjectile("BaseAtlas1,vase_"+N+"_particle_2", Player.CurrentCell.Center + new Vector3(0, 0, -300), Rules.Random(45, 135), Rules.Random(200, 500), new Vector3(0, -800, 0), 1, Rules.Random(1, 720), 1);	
					ParticleManager.AddProjectile("BaseAtlas1,vase_"+N+"_particle_2", Player.CurrentCell.Center + new Vector3(0, 0, -300), Rules.Random(45, 135), Rules.Random(200, 500), new Vector3(0, -800, 0), 1, Rules.Random(1, 720), 1);	
					ParticleManager.AddProjectile("BaseAtlas1,vase_"+N+"_particle_3", Player.CurrentCell.Center + new Vector3(0, 0, -300), Rules.Random(45, 135), Rules.Random(200, 500), new Vector3(0, -800, 0), 1, Rules.Random(1, 720), 1);	
					ParticleManager.AddProjectile("BaseAtlas1,vase_"+N+"_particle_3", Player.CurrentCell.Center + new Vector3(0, 0, -300), Rules.Random(45, 135), Rules.Random(200, 500), new Vector3(0, -800, 0), 1, Rules.Random(1, 720), 1);	
					SoundManager.PlaySound("Shatter");
				}
				// The event goes to the player before the jar is destroyed, whatever the Effect.
				Player.FireEvent("JarDestroyed");
				ParentObject.Destroy();	
				return true;
			}
			return true;
		}
	}
	
}
