using QualeVel;
using QualeVel.Parts;
using UnityEngine;
using Xunit;

/// <summary>Actors and the world (issue 5): an actor made from its blueprint, in a cell of the run's map.</summary>
public class WorldTests
{
	[Fact]
	public void AnActorFromItsBlueprintMovesFightsAndDiesThroughItsParts()
	{
		AdventureController C = DungeonTests.Enter();
		Actor Hero = DungeonTests.Hero;
		Actor M = ActorFactory.CreateActor("MushroomGuy");
		Assert.Equal(6, M.GetPart<Combat>().Health);
		Assert.True(M.HasPart("ActorPhysics") && M.HasPart("Brain"));

		// Two free cells in a line from the hero: it is put on the far one and walks to the near one.
		string D = null;
		foreach (string Dir in DungeonTests.Directions)
		{
			Cell Near = Hero.CurrentCell.GetCellFromDirection(Dir);
			Cell Far = Near == null ? null : Near.GetCellFromDirection(Dir);
			if (Far != null && Near.IsWalkable() && Near.IsReallyEmpty() && Far.IsWalkable() && Far.IsReallyEmpty()) { D = Dir; break; }
		}
		Cell Next = Hero.CurrentCell.GetCellFromDirection(D);
		Next.GetCellFromDirection(D).AddActor(M);
		string Back = Rules.GetOppositeDirection(D);
		M.FireEvent(new ActorEvent("CommandMove", "Direction", Back));
		Program.Run("frames 20");
		Assert.Same(Next, M.CurrentCell);

		// Moving into the hero is an attack; the hero's attack back takes health too.
		M.pPhysics.bActed = false;
		M.FireEvent(new ActorEvent("CommandMove", "Direction", Back));
		Program.Run("frames 30");
		Assert.InRange(DungeonTests.Health(Hero), 8, 9);
		Assert.Same(Next, M.CurrentCell);
		Hero.pPhysics.AttackActor(M);
		Program.Run("frames 30");
		Assert.InRange(DungeonTests.Health(M), 2, 4);

		int Gold = Rules.GetResource("Gold");
		M.GetPart<Combat>().Health = 0;
		Program.Run("frames 60");
		Assert.True(M.Dead && M.bDestroyed);
		Assert.DoesNotContain(M, Next.Actors);
		Assert.Equal(Gold + 1, Rules.GetResource("Gold"));
		Assert.Equal(5, C.XP);
	}
}
