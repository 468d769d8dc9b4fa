namespace QualeVel
{
	/// <summary>
	/// Press the button, then a direction: the ability is selected and does its work in
	/// OnBeforeMove when the hero next moves.
	/// </summary>
	public class BaseActivatedDirectionalAbility : BaseAdventuringAbility
	{
		public override string GetDescription() { return "Press icon to use, then press arrow to choose direction."; }
		public override BaseAdventuringAbilityType GetAbilityType() { return BaseAdventuringAbilityType.Directional; }

		public override void OnPressed()
		{
			Toggle();
		}

		/// <summary>Ends the player's move and goes back to the plain attack; false swallows the move.</summary>
		protected bool EndMove()
		{
			Player.pPhysics.bActed = true;
			AdventureController.Controller.SelectDefaultMelee();
			return false;
		}

		/// <summary>Pays and moves the player quickly to Dest, ending the move.</summary>
		protected bool DashTo(Cell Dest)
		{
			AdventureController.Controller.Stamina -= GetStaminaCost();
			Dest.AddActor(Player);
			Player.pPhysics.HurryWalkSpeed = 1500;
			Player.PlaySound("leaves");
			return EndMove();
		}
	}
}
