using UnityEngine;

namespace QualeVel.Parts
{
	/// <summary>
	/// A building site: Building goes up here once the construction time set for the site (Rules'
	/// construction end under the site's ID) has passed. The town debug screen's Build All does
	/// the same for every site at once.
	/// </summary>
	public class PlotSlot : IPart
	{
		public string Building;

		public override void Update()
		{
			if (!Rules.BuildingBeingBuilt(ParentObject.ID))
			{
				return;
			}

			long Seconds = Rules.BuildBuiltSecondsRemaining(ParentObject.ID);
			if (Seconds > 0)
			{
				Skeleton Skeleton = ParentObject.pPhysics.Skeleton;
				if (!Skeleton.HasNamedBone("BuildTimer"))
				{
					Skeleton.AddNamedBone("BuildTimer", AssetManager.SmallFontInstance, false);
					Skeleton.NamedBones["BuildTimer"].Offset = new Vector3(0f, 128f, -10f);
				}
				Skeleton.NamedBones["BuildTimer"].BoneObject.GetComponent<exSpriteFont>().text = (Seconds / 60) + ":" + (Seconds % 60).ToString("00");
				return;
			}

			// Done: the site's timer is dropped and the finished building takes its place.
			int x = ParentObject.CurrentCell.x;
			int y = ParentObject.CurrentCell.y;
			Rules.BuildingEndTimes.Remove(ParentObject.ID);
			Rules.SaveBuildingEndTimes();
			ParentObject.Destroy();
			TownController.Instance.BuildBuilding(Building, x, y, true, true);
		}
	}
}
