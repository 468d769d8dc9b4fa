using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// The choice a class makes from level 5 on: a button for each version of the level's ability
	/// in the class data ("5A", "5B", ...). The pick is saved (ClassManager.SetSelectedAbility)
	/// and the ability granted, as the lower levels grant theirs; any other level still waiting
	/// for a choice comes next.
	/// </summary>
	class PickClassAbilityView : View
	{
		public static string SelectedClass;
		public static int Level;

		private static readonly string[] Versions = { "A", "B", "C" };

		public override void CreateControls()
		{
			AddControl("Background", new ViewBackground("TownUIAtlas1,BackDark", 0, 1));

			// The view is made before any class has levelled up.
			if (SelectedClass == null)
			{
				return;
			}

			AddControl("Title", new ViewLabel("Your " + SelectedClass + "s reach level " + Level + "! Choose a skill:", ViewLabelSize.Medium, ViewControlAnchor.TopCenter, new Vector3(0, -40, -1)));
			float y = 150;
			foreach (string Version in Versions)
			{
				AbilityInfo Ability = ClassManager.GetAbilityInfo(SelectedClass, Level, Version);
				if (Ability == null)
				{
					continue;
				}
				AddControl("Pick" + Version, new ViewGenericButton(Ability.Name, 400, 100, ViewControlAnchor.MidCenter, new Vector3(0, y, -1), "Command-PickAbility:" + Version, string.Empty, true));
				AddControl("Text" + Version, new ViewLabel(Ability.Description, ViewLabelSize.Small, ViewControlAnchor.MidCenter, new Vector3(0, y - 75, -1)));
				y -= 200;
			}
		}

		public override void EnterView()
		{
			Recreate();
		}

		public override bool OnCommand(string Command)
		{
			if (Command.StartsWith("PickAbility:"))
			{
				string Version = Command.Split(':')[1];
				ClassManager.SetSelectedAbility(SelectedClass, Level, Version);
				Rules.SetPrefInt(ClassManager.GetAbilityInfo(SelectedClass, Level, Version).ID, 1);
				Rules.FlushPrefs();
				Manager.SetView(WorldmapView.BackTo);
				ClassManager.CheckUnselectedClassAbilities();
				return true;
			}
			return false;
		}
	}
}
