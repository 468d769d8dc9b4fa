/*
 * Fights bosses through the DungeonRun helpers. Find looks up a living boss by blueprint prefix,
 * Strike puts the hero beside a target and bumps it, and FightAndLeave strikes until no copy is
 * left, then opens the boss chest and walks through the exit door it leaves. The tests check the
 * win, the mushroom boss's split, and that a boss greeting holds turns until its chat closes.
 */
using System.Linq;
using QualeVel;
using QualeVel.Parts;
using Xunit;

/// <summary>The boss fights of the last levels, to the boss's death, its chest and the way out.</summary>
public class BossTests
{
	/// <summary>
	/// Paired by index: a hero on the target's west cell (W) strikes by moving East, and so on.
	/// </summary>
	static readonly string[] From = { "W", "E", "S", "N" }, Toward = { "East", "West", "North", "South" };

	static Actor Find(string Boss)
	{
		// A prefix match also finds suffixed blueprints such as Sapius1_EASY; actors with no cell
		// or already dead are skipped, so null means every copy is gone.
		return DungeonRun.Map.AllCells.SelectMany(C => C.Actors).FirstOrDefault(A => A.Blueprint.StartsWith(Boss) && A.CurrentCell != null && !A.Dead);
	}

	/// <summary>The hero steps up beside the thing and bumps it.</summary>
	static void Strike(Actor Target)
	{
		for (int d = 0; d < 4; d++)
		{
			Cell Beside = Target.CurrentCell.GetCellFromDirection(From[d]);
			// Skips sides off the map, not floor, or held by another fighter; a side the hero
			// already holds still counts.
			if (Beside == null || !Beside.IsWalkable() || (Beside.CombatObject != null && Beside.CombatObject != DungeonRun.Hero))
			{
				continue;
			}
			if (DungeonRun.Hero.CurrentCell != Beside)
			{
				Beside.AddActor(DungeonRun.Hero);
				Program.Run("frames 20");
			}
			DungeonRun.Do("tap Command-" + Toward[d]);
			return;
		}
		// With all four sides blocked the hero waits, so the fight loop still passes a turn.
		DungeonRun.Do("tap Command-Wait");
	}

	/// <summary>Fights the boss (and every copy of it) to death, opens the boss chest it leaves and walks out of the exit door.</summary>
	internal static string FightAndLeave(string Boss)
	{
		Actor B;
		// At most 200 strikes, so a boss that never dies fails at the Assert instead of looping.
		for (int n = 0; n < 200 && (B = Find(Boss)) != null; n++)
		{
			DungeonRun.Settle();
			Strike(B);
		}
		Assert.Null(Find(Boss));
		DungeonRun.Settle();
		Actor Chest = DungeonRun.Map.AllCells.SelectMany(C => C.Actors).Single(A => A.Blueprint.EndsWith("BossChest"));
		// Kept before the strike, because the chest is destroyed and the door is looked for in its
		// cell.
		Cell Where = Chest.CurrentCell;
		Strike(Chest);
		Assert.True(Chest.bDestroyed);
		Actor Door = Where.GetActorWithBlueprint("ExitDoor");
		DungeonRun.Settle();
		Strike(Door);
		return DungeonRun.Do("frames 90");
	}

	[Theory]
	[InlineData("Hills2_Easy", "Sapius2")]
	[InlineData("Hills3_Easy", "Sapius3")]
	[InlineData("Swamp2_Easy", "SpiderBoss")]
	[InlineData("Swamp3_Easy", "WispBoss")]
	public void TheBossFightEndsInItsChestAndTheWayOut(string Dungeon, string Boss)
	{
		DungeonRun.Enter(Dungeon, 3);
		DungeonRun.Hero.GetPart<Combat>()._MaxHealth = 1000;
		DungeonRun.Hero.GetPart<Combat>().Health = 1000;
		Assert.NotNull(Find(Boss));
		string Shown = FightAndLeave(Boss);
		Assert.Contains("You defeated the dungeon!", Shown);
		Assert.True(Rules.WonDungeon(Dungeon));
	}

	[Fact]
	public void TheMushroomBossSplitsWhileStrong()
	{
		DungeonRun.Enter("Hills1_Easy", 3);
		DungeonRun.Clear();
		Actor Sapius = DungeonRun.Put("Sapius1_EASY", 1, 0);
		DungeonRun.Settle();
		Strike(Sapius);
		DungeonRun.Settle();
		// Two halves of its 20 health; the chest waits for the last of them.
		Assert.Equal(new[] { 10, 10 }, DungeonRun.Map.GetActors("Sapius1_EASY").Select(A => A.GetPart<Combat>().Health));
		Sapius.GetPart<Combat>().Health = 0;
		Assert.Equal(0, DungeonRun.Count("GoldBossChest"));
	}

	[Fact]
	public void ABossGreetingHoldsTheTurnsUntilTheChatCloses()
	{
		DungeonRun.Enter("Swamp3_Easy", 3);
		DungeonRun.Clear();
		Actor Ignis = DungeonRun.Put("WispBoss_EASY", 1, 0);
		string Shown = DungeonRun.Do("frames 2", "tap Command-Wait");
		Assert.Contains("view Chat", Shown);
		Assert.Contains("Ignis:", Shown);
		Cell Stand = DungeonRun.Hero.CurrentCell;
		// Both moves are held while the chat is open, so the hero stays put and the boss keeps its
		// 40 health.
		DungeonRun.Do("tap Command-West", "tap Command-East");
		Assert.Same(Stand, DungeonRun.Hero.CurrentCell);
		Assert.Equal(40, Ignis.GetPart<Combat>().Health);

		Assert.Contains("view Dungeon", DungeonRun.Do("tap TapCommand{nopunch}-TapChatDialog"));
		DungeonRun.Do("tap Command-East");
		Assert.True(Ignis.GetPart<Combat>().Health < 40);
	}
}
