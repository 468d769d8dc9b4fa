using System;
using System.Collections.Generic;
using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// Base of every class skill the player carries into a dungeon: its name, icon, stamina cost and
	/// level, whether it is the selected one, what its HUD button does (OnPressed), and the hooks the
	/// player's moves and attacks call on it (ActorPhysics). A plain instance fills an empty ability
	/// slot and does nothing.
	/// </summary>
	public class BaseAdventuringAbility
	{
		public int Level = 1;
		/// <summary>The HUD button shows the level when set (the ability has upgrades in the class data).</summary>
		public bool bCanLevel = false;
		/// <summary>Ultimates go in the last ability slot.</summary>
		public bool bUltimate = false;

		/// <summary>Fired when IsSelected changes; the HUD button swaps its icon.</summary>
		public event Action OnToggled;

		bool _IsSelected = false;
		public bool IsSelected
		{
			get { return _IsSelected; }
			set
			{
				if (_IsSelected == value)
					return;
				_IsSelected = value;
				if (OnToggled != null)
					OnToggled();
			}
		}

		public void ClearOnToggled()
		{
			OnToggled = null;
		}

		public Actor Player
		{
			get { return AdventureController.Controller.Player; }
		}

		/// <summary>
		/// The class data entry whose Class attribute names this type, or null.
		/// </summary>
		AbilityInfo Info
		{
			get
			{
				AbilityInfo I = null;
				if (ClassManager.AbilityByClass != null)
					ClassManager.AbilityByClass.TryGetValue(GetType().Name, out I);
				return I;
			}
		}

		public virtual string GetName() { return Info != null ? Info.Name : string.Empty; }
		public virtual string GetID() { return Info != null ? Info.ID : null; }
		public virtual string GetDescription() { return Info != null ? Info.Description : string.Empty; }
		public virtual string GetSprite() { return Info != null ? Info.Icon : "BaseAtlas1,Blank"; }
		/// <summary>The HUD command is "Ability_" + this; it keys PlayerClass.AbilitiesByCommand.</summary>
		public virtual string GetCommand() { return GetType().Name; }
		public virtual int GetStaminaCost() { return 0; }
		public virtual int GetDamageModifier() { return 0; }
		/// <summary>-1 means the current level.</summary>
		public virtual float GetDamageMultiplier(int _Level) { return 1f; }
		public virtual string[] GetLevelTextLines() { return new string[] { GetDescription() }; }
		public virtual string GetLevelText() { return GetDescription(); }
		public virtual BaseAdventuringAbilityType GetAbilityType() { return BaseAdventuringAbilityType.None; }

		/// <summary>
		/// Damage range of an attack made with this ability: the hero's own range plus this
		/// ability's modifier, times its multiplier.
		/// </summary>
		public virtual int GetLowerDamage()
		{
			return (int)((AdventureController.Controller.PlayerClass.GetBaseLowerDamage() + GetDamageModifier()) * GetDamageMultiplier(-1));
		}

		public virtual int GetUpperDamage()
		{
			return (int)((AdventureController.Controller.PlayerClass.GetBaseUpperDamage() + GetDamageModifier()) * GetDamageMultiplier(-1));
		}

		/// <summary>What the ability's HUD button does.</summary>
		public virtual void OnPressed()
		{
		}

		/// <summary>Called with the selected ability on each player move; false swallows the move.</summary>
		public virtual bool OnBeforeMove(string Direction) { return true; }
		/// <summary>An attack made with this ability; false vetoes it.</summary>
		public virtual bool BeforeAttack(Actor Target) { return true; }
		public virtual void AfterAttack(Actor Target, string Direction) { }
		/// <summary>Any player attack while this ability is selected, with the damage rolled.</summary>
		public virtual void OnAfterAttack(int Damage) { }
		/// <summary>Around a bump attack made while this ability is selected.</summary>
		public virtual void BeforeBasicAttack(Actor Target, string Direction) { }
		public virtual void AfterBasicAttack(Actor Target, string Direction) { }

		/// <summary>
		/// True when the player may use this ability now: it is the player's move and the stamina
		/// covers the cost. Otherwise plays the fail sound.
		/// </summary>
		protected bool CanUse()
		{
			if (Player.pPhysics.bActed || AdventureController.Controller.Stamina < GetStaminaCost())
			{
				SoundManager.PlaySound("AbilityFail");
				return false;
			}
			return true;
		}

		/// <summary>Tells the player why the ability cannot be used there, with the fail sound.</summary>
		protected void Refuse(string Text)
		{
			ViewEffects.FloatingBannerText(Text);
			SoundManager.PlaySound("AbilityFail");
		}

		/// <summary>Pays the stamina and ends the player's move.</summary>
		protected void Spend()
		{
			AdventureController.Controller.Stamina -= GetStaminaCost();
			Player.pPhysics.bActed = true;
		}

		/// <summary>Adds the enemy standing in C (not the player) to Hit, once.</summary>
		protected static void AddEnemy(List<Actor> Hit, Cell C)
		{
			if (C != null && C.CombatObject != null && !C.CombatObject.IsPlayer() && !Hit.Contains(C.CombatObject))
				Hit.Add(C.CombatObject);
		}

		/// <summary>One attack of this ability on each actor in Hit, with the given damage kind.</summary>
		protected void AttackAll(List<Actor> Hit, string Kind)
		{
			foreach (Actor A in Hit)
				Player.pPhysics.AttackActor(this, A, 0, null, Kind, 0);
		}

		/// <summary>A sprite flying from the player's cell to Target.</summary>
		protected void ThrowAt(string Sprite, Actor Target)
		{
			Throw T = SpriteManager.Instance.CreateSprite(Sprite).AddComponent<Throw>();
			T.P1 = Player.CurrentCell.Center + new Vector3(0, 0, -500);
			T.P2 = Target;
			T.Update();
		}

		/// <summary>Selects this ability, or goes back to the plain attack if it already is.</summary>
		protected void Toggle()
		{
			if (IsSelected)
			{
				AdventureController.Controller.SelectDefaultMelee();
				return;
			}
			if (CanUse())
				AdventureController.Controller.PlayerClass.Select(this);
		}
	}
}
