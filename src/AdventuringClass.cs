using System;
using System.Collections.Generic;
using QualeVel.Parts;

namespace QualeVel
{
	/// <summary>
	/// The hero's class in a dungeon run (AdventureController.PlayerClass): its five ability slots
	/// and which ability is selected. Slot 0 is the basic attack; slots 1 to 3 take the class's owned
	/// abilities in the order of the class data, slot 4 its owned ultimate; an empty slot holds a
	/// plain BaseAdventuringAbility. An ability's level is 1 plus its purchased upgrades.
	/// The HUD command "Ability_&lt;command&gt;" goes to OnCommand.
	/// </summary>
	public class AdventuringClass
	{
		public string ID;
		public BaseAdventuringAbility[] _Abilites = new BaseAdventuringAbility[5];
		public Dictionary<string, BaseAdventuringAbility> AbilitiesByCommand = new Dictionary<string, BaseAdventuringAbility>();
		public BaseAdventuringAbility SelectedAbility;

		public AdventuringClass(string _ID)
		{
			ID = _ID;
			_Abilites[0] = new BaseMeleeAbility();
			int Slot = 1;
			foreach (string AbilityID in ClassManager.Class[ID].AbilityIDs)
			{
				AbilityInfo Info = ClassManager.AbilityByID[AbilityID];
				if (!string.IsNullOrEmpty(Info.Parent) || string.IsNullOrEmpty(Info.Class) || !ClassManager.HasAbility(AbilityID))
					continue;
				BaseAdventuringAbility A = (BaseAdventuringAbility)Activator.CreateInstance(Type.GetType("QualeVel." + Info.Class));
				A.Level = 1 + ClassManager.GetPurchasedAbilityUpgrades(AbilityID);
				foreach (AbilityInfo Child in ClassManager.AbilityByID.Values)
				{
					if (Child.Parent == AbilityID)
						A.bCanLevel = true;
				}
				if (A.bUltimate)
				{
					if (_Abilites[4] == null)
						_Abilites[4] = A;
				}
				else if (Slot <= 3)
				{
					_Abilites[Slot++] = A;
				}
			}
			for (int i = 1; i < _Abilites.Length; i++)
			{
				if (_Abilites[i] == null)
					_Abilites[i] = new BaseAdventuringAbility();
			}
			FinalizeAbilities();
			Select(_Abilites[0]);
		}

		/// <summary>Indexes the slots by command again after they were changed.</summary>
		public void FinalizeAbilities()
		{
			AbilitiesByCommand.Clear();
			foreach (BaseAdventuringAbility A in _Abilites)
				AbilitiesByCommand[A.GetCommand()] = A;
		}

		public void Select(BaseAdventuringAbility A)
		{
			if (SelectedAbility != null)
				SelectedAbility.IsSelected = false;
			SelectedAbility = A;
			A.IsSelected = true;
		}

		/// <summary>"Ability_&lt;command&gt;" from a HUD button: that ability's OnPressed.</summary>
		public bool OnCommand(string Command)
		{
			if (!Command.StartsWith("Ability_"))
				return false;
			BaseAdventuringAbility A;
			if (AbilitiesByCommand.TryGetValue(Command.Substring("Ability_".Length), out A))
				A.OnPressed();
			return true;
		}

		/// <summary>
		/// The hero's own damage range: 2 to 4, one more for each hero level above the first, plus
		/// what the hero's Combat part holds (its Damage range and DamageBonus, e.g. from a weapon).
		/// </summary>
		public int GetBaseLowerDamage()
		{
			Combat C = AdventureController.Controller.Player.GetPart<Combat>();
			return 2 + AdventureController.Controller.XPLevel - 1 + C.LowDamage + C.DamageBonus;
		}

		public int GetBaseUpperDamage()
		{
			Combat C = AdventureController.Controller.Player.GetPart<Combat>();
			return 4 + AdventureController.Controller.XPLevel - 1 + C.HighDamage + C.DamageBonus;
		}

		/// <summary>
		/// The damage range of attacks made without an ability object: the hero's own, with the
		/// selected ability's modifier (Pitchfork Poke's +2).
		/// </summary>
		public int GetLowerDamage()
		{
			return GetBaseLowerDamage() + (SelectedAbility != null ? SelectedAbility.GetDamageModifier() : 0);
		}

		public int GetUpperDamage()
		{
			return GetBaseUpperDamage() + (SelectedAbility != null ? SelectedAbility.GetDamageModifier() : 0);
		}
	}
}
