using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// The reward of a dungeon's mega chest, offered until it is taken: the chest's iron bar
	/// (Woods, Swamp2) or tome (Hills2); the other chests hold only the coins they spray.
	/// Taking it clears the dungeon's "_MegaAward" pref, so the world map does not offer it again.
	/// </summary>
	class ViewPickReward : View
	{
		public static string Dungeon;

		private string Reward = "Gold";
		private int Amount = 0;

		public override void CreateControls()
		{
			AddControl("Background", new ViewBackground("TownUIAtlas1,BackDark", 0, 1));
			AddControl("Title", new ViewLabel("Mega Chest!", ViewLabelSize.Medium, ViewControlAnchor.TopCenter, new Vector3(0, -40, -1)));

			// The view is made before any chest has been opened.
			if (Dungeon == null)
			{
				return;
			}

			Reward = "Gold";
			Amount = 0;
			if (Dungeon.Contains("Woods") || Dungeon.Contains("Swamp2"))
			{
				Reward = "Ingot";
				Amount = 1;
			}
			else if (Dungeon.Contains("Hills2"))
			{
				Reward = "Tome";
				Amount = 1;
			}

			AddControl("Reward", new RewardUnlockControl("BaseItemAtlas1,GoldChestOpen", DungeonFactory.Factory.Dungeons[Dungeon + "_Easy"].Title, ViewResource.GetResourceSprite(Reward), Amount > 0 ? Amount + " " + Reward : Reward, ViewControlAnchor.MidCenter, new Vector3(0, 40, 0), "Take", "Command-TakeReward"));
		}

		public override void EnterView()
		{
			Recreate();
		}

		public override void Update()
		{
			if (InputManager.GetInputDown("Accept"))
			{
				OnCommand("TakeReward");
			}
		}

		public override bool OnCommand(string Command)
		{
			if (Command == "TakeReward" || Command == "Back")
			{
				if (Amount > 0)
				{
					Rules.AddResource(Reward, Amount);
				}
				Rules.SetPrefInt(Dungeon + "_MegaAward", 0);
				Manager.SetView("Worldmap");
				return true;
			}
			return false;
		}
	}
}
