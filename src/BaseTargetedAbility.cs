using System;

namespace QualeVel
{
	/// <summary>
	/// Press the button, then pick squares in the "TargetedAbility" view; the view calls the
	/// delegate from GetOnSelected with the chosen cell.
	/// </summary>
	public class BaseTargetedAbility : BaseAdventuringAbility
	{
		public virtual int GetRange() { return 0; }
		public virtual int GetRadius() { return 0; }
		public virtual TargetedAbilityShape GetShape() { return TargetedAbilityShape.Cell; }
		public virtual ViewTargetedAbility._OnSelected GetOnSelected() { return null; }
		public override BaseAdventuringAbilityType GetAbilityType() { return BaseAdventuringAbilityType.Targeted; }

		/// <summary>
		/// A handler of the chosen square that acts only where an enemy stands; any other square is
		/// refused and the targeting view stays open.
		/// </summary>
		protected ViewTargetedAbility._OnSelected AtEnemy(Action<Cell> Act)
		{
			return delegate(int x, int y)
			{
				Cell Target = Player.CurrentCell.ParentMap.GetCell(x, y);
				if (Target == null || Target.CombatObject == null || Target.CombatObject.IsPlayer())
				{
					Refuse("Choose an enemy.");
					return;
				}
				Act(Target);
			};
		}

		/// <summary>Pays, ends the move and closes the targeting view.</summary>
		protected void Finish()
		{
			Spend();
			AdventureController.Controller.Views.SetView("Dungeon");
		}

		public override void OnPressed()
		{
			if (!CanUse())
				return;
			ViewTargetedAbility V = AdventureController.Controller.Views["TargetedAbility"] as ViewTargetedAbility;
			V.Range = GetRange();
			V.Radius = GetRadius();
			V.Shape = GetShape();
			V.OnSelected += GetOnSelected();
			AdventureController.Controller.SelectDefaultMelee();
			AdventureController.Controller.Views.SetView("TargetedAbility");
		}
	}
}
